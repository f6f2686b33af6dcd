using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        static void BuildAnimation2D()
        {
            Build.Obj("Example");
        }
    }
}
