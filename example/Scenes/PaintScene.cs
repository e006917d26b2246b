using UnityEngine;

namespace Example
{
    public static class PaintScene
    {
        public static void Register()
        {
        }
    }
}
