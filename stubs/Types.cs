// Stand-in for the host game's random map builder: the plain types a map script names.
namespace RandomMapBuilder
{
    public class Class
    {
        public Class(string name)
        {
        }
    }

    public class ClassDistanceConstraint
    {
        public ClassDistanceConstraint(string name, Class target, int distance)
        {
        }
    }

    public class TerrainData
    {
    }

    public class AnimalCollective
    {
    }

    public enum TerrainPickerRegionType
    {
    }

    public enum TechStatus
    {
        Unobtainable,
        Obtainable,
        Active,
        Obsolete
    }

    public enum MapTriggerType
    {
        Age3Acquired = 4
    }

    public enum ModifyProtoUnitFields
    {
        Hitpoints,
        MeleeHack,
        MeleePierce,
        MeleeCrush,
        MeleeDivine,
        RangedHack,
        RangedPierce,
        RangedCrush,
        RangedDivine
    }
}
