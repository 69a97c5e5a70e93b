/*
 * Runs one player script and then checks both the printed output and the live scene. The script
 * logs in, opens the asteroid menu and searches for names starting with h. It clicks the result
 * button three times, dumping the labels and the Orbits tree after each click, and finally clicks
 * the stars toggle. The test expects Hebe then Hygiea in the list, and Hebe's label and orbit line
 * to appear and disappear together. The orbit mesh must fit the asteroid's period and elements,
 * and the toggle must hide only the star field.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Job J25: asteroid search by name prefix, an asteroid's orbit and label from its button, star toggle.</summary>
    public class AsteroidTests
    {
        [Fact]
        public void PrefixSearchListsMatchesWhoseButtonTogglesOrbitAndLabelAndStarsToggleHidesStars()
        {
            const string hebe = "click Canvas/AsteroidSearch/List/Content/AsteroidButton(Clone)\nwait 0.5\nshow Canvas/Labels\ntree Orbits\n";
            string output = PlayerRun.Run(PlayerRun.Login + "click Canvas/AsteroidsMenu\ntype Canvas/AsteroidSearch/SearchField h\n"
                + "click Canvas/AsteroidSearch/SearchButton\nwait 1\nshow Canvas/AsteroidSearch/List\n" + hebe + hebe + hebe
                + "click Canvas/StarsAndAsteroids/StarsToggle\n", PlayerRun.NewHome());

            // Keeps only the lines printed for the result list; each reads path = text, so the
            // part after " = " is the asteroid's name.
            string[] listed = output.Split('\n').Where(l => l.StartsWith("Canvas/AsteroidSearch/List/")).ToArray();
            Assert.Equal(new[] { "Hebe", "Hygiea" }, listed.Select(l => l.Split(" = ")[1].Trim()));
            // Shown, removed, shown again: the label and one more orbit line come and go together.
            string[] runs = output.Split("Orbits [LineManager]");
            // Counts the indented lines printed under each Orbits header, which gives one count
            // per tree dump.
            int[] lines = runs.Skip(1).Select(r => r.Split('\n').Skip(1).TakeWhile(l => l.StartsWith("  ")).Count()).ToArray();
            // The second dump, taken after Hebe was removed, is the baseline; the first and third,
            // taken while Hebe was shown, must each be exactly one higher.
            Assert.Equal(new[] { lines[1] + 1, lines[1], lines[1] + 1 }, lines);
            Assert.Equal(new[] { true, false, true }, runs.Take(3).Select(r => r.Contains("Canvas/Labels/HebeLabel = Hebe")));

            AsteroidBillboard asteroid = AsteroidManager.Instance.transform.Find("Hebe").GetComponent<AsteroidBillboard>();
            Assert.True(asteroid.orbitAndTracked);
            Assert.Equal(asteroid.transform, GameObject.Find("Canvas/Labels/HebeLabel").GetComponent<TextLabel>().target);
            Vector3[] orbit = asteroid.orbitLine.GetComponent<MeshFilter>().mesh.vertices;
            // Expects one vertex every two days over one period, plus one; for example, a 4-year
            // period gives (int)(1461 / 2) + 1 = 731.
            Assert.Equal((int)(asteroid.PeriodYear * 365.25 / 2) + 1, orbit.Length);
            double perihelion = asteroid.SemiMajor * (1 - asteroid.Ecc) * 100, aphelion = asteroid.SemiMajor * (1 + asteroid.Ecc) * 100;
            Assert.All(orbit, p => Assert.InRange(p.magnitude, perihelion * 0.999, aphelion * 1.001));
            Assert.InRange(orbit.Max(p => p.magnitude), aphelion * 0.99, aphelion * 1.001);
            // The highest |y| divided by the aphelion radius gives the steepest angle out of the
            // plane; converted to degrees, it must not exceed the inclination.
            Assert.InRange(Math.Asin(orbit.Max(p => Math.Abs(p.y)) / aphelion) * 180 / Math.PI, 0, asteroid.Inc + 0.01);

            // The stars toggle hides the star field but leaves the asteroids active.
            Assert.False(StarFieldCreator.Instance.gameObject.activeSelf);
            Assert.True(AsteroidManager.Instance.gameObject.activeSelf);
        }
    }
}
