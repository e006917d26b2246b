using UnityEngine;

namespace Example
{
    public static class DrawScenes
    {
        public static void Register()
        {
        }
    }
}
