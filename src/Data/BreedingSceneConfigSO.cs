/*
 * Asset with scene-wide breeding tuning: a float modifier for animals' production work efficiency,
 * one for their death time, and a switch for debug info. It only stores these values for other
 * code to read.
 */
using UnityEngine;

namespace ElleLia.VF.Breeding.Data
{
    [CreateAssetMenu(menuName = "Configs/Breeding/Scene Config")]

    public class BreedingSceneConfigSO : ScriptableObject
    {
        [SerializeField] 
        private float _animalsProductionWorkEfficiencyModifier;
        [SerializeField]
        private float _animalsDeathTimeWorkModifier;
        [SerializeField] 
        private bool _debugInfo;

        public float AnimalsProductionWorkEfficiencyModifier => _animalsProductionWorkEfficiencyModifier;
        public float AnimalsDeathTimeWorkModifier => _animalsDeathTimeWorkModifier;
        public bool DebugInfo => _debugInfo;
    }
}
