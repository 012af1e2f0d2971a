/*
 * Level settings of the plane mode: how many bricks of each size a level draws from and how many
 * crashes pass it, and the special brick a level shows.
 */
namespace CNBGameModel
{
    public class CNBPlaneBrickSizeArrangeModel
    {
        public int Ssize;
        public int Msize;
        public int Lsize;
        public int XLsize;
        public int Pass;
    }

    public class CNBPlaneBrickShowLevelModel
    {
        public string PrefabName;
    }
}
