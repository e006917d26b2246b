using UnityEngine;

namespace Example
{
    public static class PuzzleScenes
    {
        public static void Register()
        {
        }
    }
}
