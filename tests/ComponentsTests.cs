/*
 * Checks the Animation2D example scene, driven both by its IMGUI buttons and by direct calls on
 * Animation2DManager, and the camera scaler of a game round. Frame reads the name of the example's
 * current sprite, so each assertion names the frame shown after a stretch of simulated time.
 */
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Animation2D example and the small components.
    /// </summary>
    public class ComponentsTests : HostTest
    {
        string Frame() => Get("Example.SpriteRenderer.sprite");

        [Fact]
        public void ExampleButtonsPlayTheWalkBackwardsOnceOrLoopedAndPauseIt()
        {
            Start("Animation2D");
            Run("click Play Animation Once", "wait 0.25");
            Assert.Equal("walk_00", Frame());
            Run("wait 0.1");
            Assert.Equal("walk_00", Frame());
            // With nothing playing, the third button reads Resume instead of Pause.
            Assert.Contains("buttons: Play Animation Once, Play Animation Looped, Resume", Show());

            Run("click Play Animation Looped", "wait 0.3333");
            Assert.Equal("walk_03", Frame());
            Run("click Pause", "wait 0.5");
            Assert.Equal("walk_03", Frame());
            Assert.Contains("Resume", Show());
            // A wait of 0.0833 s is one frame step here: after Resume, the looped backward walk
            // steps from walk_03 to walk_02.
            Run("click Resume", "wait 0.0833");
            Assert.Equal("walk_02", Frame());
        }

        [Fact]
        public void Animation2DHonoursDirectionLoopRestartAndPause()
        {
            Start("Animation2D");
            var manager = GameHost.Find("Example").GetComponent<Animation2DManager>();

            manager.Play("Walk");
            Run("wait 0.5");
            // Played forward without looping, the four-frame walk stops on walk_03 and no longer
            // plays, and Resume does not restart a finished clip.
            Assert.Equal("walk_03", Frame());
            Assert.False(manager.isPlaying("Walk"));
            manager.Resume("Walk");
            Assert.False(manager.isPlaying("Walk"));

            manager.Play("Walk", loop: true);
            Run("wait 0.0833");
            Assert.Equal("walk_00", Frame());
            manager.Pause("Walk");
            Run("wait 0.5");
            Assert.Equal("walk_00", Frame());
            manager.Resume("Walk");
            Run("wait 0.3333");
            // Four steps of 0.0833 s after resuming bring the loop back round to walk_00.
            Assert.Equal("walk_00", Frame());
            Assert.True(manager.isPlaying("Walk"));

            manager.Play("Walk", reverse: true, loop: false, restart: true);
            // With restart, the first frame shows at once with no wait: walk_03 when reversed,
            // walk_00 forward.
            Assert.Equal("walk_03", Frame());
            manager.Play("Walk", restart: true);
            Assert.Equal("walk_00", Frame());
        }

        [Fact]
        public void CameraScalerKeepsTheGameCameraFiveAndAHalfUnitsWide()
        {
            Start();
            Run("wait 3", "click DoorNormal", "wait 4");
            float size = GameHost.Find("MainCamera").GetComponent<Camera>().orthographicSize;
            // An orthographic size is half the view's height, so the width in world units is 2 ×
            // size × width / height, checked to three decimals.
            Assert.Equal(5.5f, 2 * size * Screen.width / Screen.height, 3);
        }
    }
}
