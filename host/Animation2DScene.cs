using System.Linq;
using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The Animation2D example: a sprite with one four-frame animation, played by Example's
        /// IMGUI buttons through Animation2DManager.
        /// </summary>
        static void BuildAnimation2D()
        {
            GameObject go = Build.Obj("Example");
            go.AddComponent<SpriteRenderer>();
            Animation2D walk = go.AddComponent<Animation2D>();
            walk.animationName = "Walk";
            walk.frames = Enumerable.Range(0, 4).Select(f => Build.Sprite($"walk_{f:00}")).ToArray();
            Example example = go.AddComponent<Example>();
            example.manager = go.AddComponent<Animation2DManager>();
            example.name = "Walk";
        }
    }
}
