/*
 * Plays the launch demo through one command script: it opens the launch window, prints its readout
 * during the countdown, presses Space and P, waits, and prints the readout again. The same script
 * then drags two windows by their title bars and presses Tab. A regex pulls sign, clock, velocity
 * and altitude out of both printouts. The test then checks the Data component, the sky elevation,
 * the alphas of the video and of both canvases, the windows' positions and the absence of any
 * focus change.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace Tests
{
    /// <summary>Job J30: the launch demo's countdown and ascent, CamSwap's key cross-fades, dragged windows, Tab.</summary>
    public class SceneBehaviourTests
    {
        [Fact]
        public void LaunchCountsDownThenClimbsSpaceFadesTheVideoOutAndWindowsDrag()
        {
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/LaunchMenu\nwait 1\nshow Canvas/Launch\nkey Space\nwait 0.2\nkey P\nwait 6\nshow Canvas/Launch\n"
                + "drag Canvas/Launch/TitleBar 120 -40\ndrag Canvas/Launch/TitleBar 0 600\nclick Canvas/AsteroidsMenu\ndrag Canvas/AsteroidSearch/TitleBar 120 -40\nkey Tab\nwait 0.1\n",
                PlayerRun.NewHome());

            // Captures the T sign, the seconds, the comma-grouped velocity and the altitude; the
            // ".*" line skips the one row printed between velocity and altitude.
            MatchCollection shown = Regex.Matches(output, @"Tminus = T ([-+])0:00:(\d\d\.\d\d)\nCanvas/Launch/Velocity = ([\d,]+)\n.*\nCanvas/Launch/Altitude = ([\d.]+)\n");
            Assert.Equal(2, shown.Count);
            Assert.Equal("-", shown[0].Groups[1].Value);
            Assert.InRange(double.Parse(shown[0].Groups[2].Value), 3.0, 4.5);
            Assert.Equal("0", shown[0].Groups[4].Value);
            Assert.Equal("+", shown[1].Groups[1].Value);
            double sinceLaunch = double.Parse(shown[1].Groups[2].Value), altitude = double.Parse(shown[1].Groups[4].Value);
            // The altitude must be about 5 times the seconds since launch, so at 4.00 s it must
            // lie between 18 and 20.5.
            Assert.InRange(altitude, 5 * sinceLaunch - 2, 5 * sinceLaunch + 0.5);
            Data launch = GameObject.Find("Canvas/Launch").GetComponent<Data>();
            // The run went on after the last `show`, so the component's altitude may be up to 1
            // above the printed value.
            Assert.InRange(launch.Altitude, altitude - 0.05, altitude + 1);
            // The sky elevation must equal altitude/400 as a float, to five decimal places.
            Assert.Equal((float)(launch.Altitude / 400), launch.sky.Azure_PrecomputedSkyElevation, 5);

            Assert.Equal(0f, GameObject.Find("CamSwap").GetComponent<VideoPlayer>().targetCameraAlpha);
            Assert.Equal(1f, GameObject.Find("Canvas/MovieCanvas").GetComponent<RawImage>().color.a);
            Assert.Equal(0f, GameObject.Find("Canvas/SimCanvas").GetComponent<RawImage>().color.a);

            // Dragged by their title bars from the middle of the screen; a drag ending past the margin leaves the window.
            Assert.Equal(new Vector3(1080f, 500f, 0f), GameObject.Find("Canvas/Launch").transform.localPosition);
            Assert.Equal(new Vector3(1080f, 500f, 0f), GameObject.Find("Canvas/AsteroidSearch").transform.localPosition);
            // Tab with no field selected leaves the focus alone.
            Assert.DoesNotContain("InputNavigator", output);
        }
    }
}
