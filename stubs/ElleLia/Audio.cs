// Stand-in for the maker's scene audio service: posts Wwise events on an emitter.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using UnityEngine;
using Event = AK.Wwise.Event;

namespace ElleLia.Core.Audio.Logic
{
    /// <summary>
    /// Scene manager that plays sound events on game objects.
    /// </summary>
    public interface ISceneAudioManager : ILogicManager<ISceneContainer>
    {
        void Post(Event p_event, GameObject p_gameObject);
    }

    /// <summary>
    /// Posts each event on its emitter; an unset event is skipped.
    /// </summary>
    public class SceneAudioManager : LogicManager<ISceneContainer>, ISceneAudioManager
    {
        public SceneAudioManager(ISceneContainer p_container) : base(p_container)
        {
        }

        public void Post(Event p_event, GameObject p_gameObject)
        {
            p_event?.Post(p_gameObject);
        }
    }
}
