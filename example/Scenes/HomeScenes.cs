using UnityEngine;

namespace Example
{
    public static class HomeScenes
    {
        public static void Register()
        {
        }
    }
}
