/*
 * Quest step that counts slaughtered animals of one scheme. OnInitialize takes the breeding
 * manager from the player's scene. Enabling subscribes to its animal-removed event and disabling
 * unsubscribes, so only removals made while the step is active are counted. ResetData clears the
 * counter, and it is persisted at register slot 0.
 */
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Quests.Logic;
using ElleLia.Core.Save.Logic;
using ElleLia.VF.Breeding.Data;
using UnityEngine;

namespace ElleLia.VF.Breeding.Logic
{
    [NodeGroup("Husbandry")]
    public class SlaughtAnimalQuestNode : QuestNode
    {
        [SerializeField]
        private AnimalSchemeSO _scheme;
        [SerializeField]
        private int _amount = 1;

        private static readonly string _key = "slaught_animal";
        private int _counter;
        private IBreedingSceneManager _breedingManager;

        protected override void OnInitialize(IObjectContainer p_playerContainer)
        {
            _breedingManager = p_playerContainer.Scene.GetElement<IBreedingSceneManager>(true);
        }

        protected override void OnEnabled(IObjectContainer p_playerContainer)
        {
            _breedingManager.OnAnimalRemoved += AnimalRemovedHandler;
        }

        protected override void OnDisabled(IObjectContainer p_playerContainer)
        {
            _breedingManager.OnAnimalRemoved -= AnimalRemovedHandler;
        }

        protected override void ResetData()
        {
            _counter = 0;
        }

        /// <summary>
        /// Deaths, sales and untagged removals are skipped, and the scheme must be the same asset.
        /// With _amount 2, the second matching slaughter sets _counter to 2 and calls
        /// PublishOnProcess. Because the test is &gt;=, each further match while the step is
        /// enabled calls it again.
        /// </summary>
        private void AnimalRemovedHandler(IAnimalObjectManager p_animalManager, AnimalRemoveFlag p_removeFlag)
        {
            if (p_removeFlag != AnimalRemoveFlag.Slaught)
                return;

            if (p_animalManager.Data.Scheme != _scheme)
                return;

            _counter++;

            PublishOnUpdate();

            if (_counter >= _amount)
            {
                PublishOnProcess();
            }
        }

        public override string GetObjectiveText()
        {
            // Placeholders 0, 1 and 2 receive the scheme name, the count so far and the target
            // amount.
            return string.Format(LocalizationManager.GetLocalizedText("Quests", _key), _scheme.Name, _counter, _amount);
        }


        #region Save

        protected override string SaveRegisterGuid()
               => "b3178da7-9fbf-4b16-89ef-90e10b95af71";

        protected override void OnSave(ISaveRegisterController p_register)
        {
            p_register.SetValue(0, _counter);
        }

        protected override void OnLoad(ILoadRegisterController p_register)
        {
            _counter = p_register.GetValue<int>(0);
        }

        #endregion
    }
}
