/*
 * Holds serializable data for one tower step, with its rating bounds, revenue reference and icon.
 */
namespace DraviBex.SharedLogic.Defs
{
    [System.Serializable]
    public class TowerStepDef
    {
        public string Id;
        public int Step;
        public string Name;
        public string RevenueId;
        public int MinRating;
        public int MaxRating;
        public string Icon;
    }
}
