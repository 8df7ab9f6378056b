using Microsoft.Xna.Framework;

namespace Experiment_626.Toolkit
{
    /// <summary>
    /// Converts between display units (pixels) and the physics world's sim units. Every stage
    /// sets 90 display units per sim unit in Initialize, but builds its first world in LoadContent
    /// before that has run, so the ratio starts at the same 90.
    /// </summary>
    public static class ConvertUnits
    {
        static float displayUnitsToSimUnitsRatio = 90f;

        public static float DisplayUnitsToSimUnitsRatio
        {
            get { return displayUnitsToSimUnitsRatio; }
        }

        public static void SetDisplayUnitToSimUnitRatio(float displayUnitsPerSimUnit)
        {
            displayUnitsToSimUnitsRatio = displayUnitsPerSimUnit;
        }

        public static float ToSimUnits(float displayUnits)
        {
            return displayUnits / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToSimUnits(Vector2 displayUnits)
        {
            return displayUnits / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToSimUnits(float x, float y)
        {
            return new Vector2(x, y) / displayUnitsToSimUnitsRatio;
        }

        public static Vector2 ToDisplayUnits(Vector2 simUnits)
        {
            return simUnits * displayUnitsToSimUnitsRatio;
        }
    }
}
