using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

namespace Tests
{
    /// <summary>Job J19: the exploded view of a satellite's model, its parts' telemetry and graph.</summary>
    public class DiagnosticsTests
    {
        const string V = "Canvas/DiagnosticsView/";
        const string Body = "click " + V + "PartsList/Content/PartButton(Clone)\nwait 0.3\n", Panel = "click CubeSat(Clone)/SolarPanelLeft\nwait 0.3\n";

        // A CubeSat-model satellite, selected, its diagnostics opened.
        static string Open(string then) => PlayerRun.Run(PlayerRun.Login + "click Canvas/AddSatellite\nclick Canvas/AddSatelliteMenu/Models/ModelButton(Clone)\n"
            + "click Canvas/AddSatelliteMenu/FromElements\ntype Canvas/AddSatElements/Name Sat2\ntype Canvas/AddSatElements/SemiMajor 7200\n"
            + "type Canvas/AddSatElements/Ecc 0.01\nclick Canvas/AddSatElements/Add\nwait 0.5\nclick Satellites/Sat2\nwait 3\nclick Canvas/Diagnostics\nwait 2\n" + then,
            PlayerRun.NewHome());

        [Fact]
        public void DiagnosticsListsThePartsWithTheAlertShowsTelemetryAndGraphThenCloses()
        {
            string output = Open("show " + V + "PartsList\n" + Body + "show " + V + "PartInfo\n" + Panel + "show " + V + "PartInfo\n"
                + "click " + V + "PartInfo/Telemetry/TelemEntry(Clone)\nclick " + V + "Graph/ZoomOut\nshow " + V + "Graph\nclick " + V + "Close\nwait 1\nshow Canvas/InfoBox\n");
            Assert.Contains(V + "PartsList/Content/PartButton(Clone)/Name = Solar panel left", output);
            Assert.Contains(V + "PartsList/AlertCount = 1", output);
            Transform list = GameObject.Find("Canvas").GetComponent<SatDiagnostics>().explodedView.partsListContent;
            Assert.Equal(new[] { false, true, false, false }, Enumerable.Range(0, 4).Select(i => list.GetChild(i).GetChild(1).gameObject.activeSelf));
            // The body's four metrics go in the scroll view, the panel's two in the box.
            Assert.Contains(V + "PartInfo/TelemetryScroll/Content/TelemEntry(Clone)/Name = OnboardClock", output);
            Assert.Contains(V + "PartInfo/Header = SolarPanelLeft", output);
            Assert.Matches(@"/Name = PanelLeftCurrent\n.*/Value = 0.31\n.*/Unit = A\n.*/Name = PanelLeftTemperature\n.*/Value = 34.7\n.*/Unit = degC\n", output);
            Assert.Contains(V + "Graph/header = PanelLeftCurrent", output);
            Assert.Contains(V + "Graph/maxVal = 1.28", output);
            Assert.Contains(V + "Graph/minVal = 0.31", output);
            Assert.Contains(V + "Graph/lowBLine/Value = 0.5", output);
            Assert.Contains(V + "Graph/val2 = -12", output);
            // Closed: the main view and the satellite's own model are back.
            Transform sat = GameObject.Find("Satellites/Sat2").transform;
            Assert.True(sat.Find("Model").gameObject.activeSelf && sat.Find("Icon").gameObject.activeSelf && sat.GetComponent<BoxCollider>().enabled);
            Assert.False(Camera.main.GetComponent<CameraControl>().ExplodedView);
            Assert.Null(GameObject.Find("/CubeSat(Clone)"));
            Assert.Null(GameObject.Find("DiagnosticsCamera"));
            Assert.Contains("Canvas/InfoBox/Name = Sat2", output.Substring(output.LastIndexOf("Leave Diagnostics")));
        }

        [Fact]
        public void ReselectedPartsKeepTheirOwnStylePageUpSpreadsAndCloseStopsTheZoom()
        {
            string output = Open(Body + Panel + Body + Panel + "key PageUp\nkey PageUp\nkey PageUp\nwait 0.3\n"
                + "click " + V + "PartInfo/Telemetry/TelemEntry(Clone)\nclick " + V + "Graph/Live\nwait 2.5\n");
            // The body, restored after the panel was selected twice, has its own shader back.
            Shader own = GameObject.Find("Satellites/Sat2").GetComponent<SatellitePropagator>().explodedViewObject.transform.Find("Body").GetComponent<Renderer>().sharedMaterial.shader;
            Assert.Same(own, GameObject.Find("/CubeSat(Clone)/Body").GetComponent<Renderer>().sharedMaterial.shader);
            // PageUp spreads the model from the positions SatelliteExploder recorded (the antenna at 1,
            // which the slider had moved to 2.4), past the selected part's highlight copy.
            Assert.DoesNotContain("KeyNotFoundException", output);
            Assert.InRange(GameObject.Find("/CubeSat(Clone)/Antenna").transform.localPosition.y, 1.0001f, 1.2f);
            // Live update: the newest sample has moved left of the right edge (1 s a slot).
            Assert.InRange(GameObject.Find(V + "Graph/GraphDrScr").GetComponent<VectorObject2D>().vectorLine.points2[0].x, 500, 595);

            // Closing while the camera still zooms in stops the zoom (the player has no scroll wheel to
            // move the camera out first, so the distance is set here and frames are run directly).
            CameraControl camera = Camera.main.GetComponent<CameraControl>();
            FieldInfo distance = typeof(CameraControl).GetField("distance", BindingFlags.NonPublic | BindingFlags.Instance);
            Button close = GameObject.Find(V + "Close").GetComponent<Button>();
            close.Press();
            EngineLoop.Frame(0.1f);
            distance.SetValue(camera, 3f);
            GameObject.Find("Canvas/Diagnostics").GetComponent<Button>().Press();
            for (int i = 0; i < 5; i++) EngineLoop.Frame(0.1f);
            close.Press();
            float closedAt = (float)distance.GetValue(camera);
            for (int i = 0; i < 40; i++) EngineLoop.Frame(0.1f);
            Assert.InRange(closedAt, 1f, 2.9f);
            Assert.Equal(closedAt, (float)distance.GetValue(camera));
        }

        [Fact]
        public void APartPickedMidMoveKeepsTheViewDistanceLimitsRedTheirOwnBreachesAndTelemetryReadsAnyLocale()
        {
            Open(Body + "click CubeSat(Clone)/SolarPanelLeft\nclick CubeSat(Clone)/Antenna\nwait 0.5\n");
            Transform antenna = GameObject.Find("/CubeSat(Clone)/Antenna").transform;
            // The camera stands 10 units in front of the model; the part picked during the move to the
            // panel is viewed from there too.
            Assert.InRange(Vector3.Distance(GameObject.Find("DiagnosticsCamera").transform.position, antenna.position), 9.5f, 10.5f);

            // Only an upper limit: the samples above it are red, and the crossing point lies on the line
            // between the samples either side of it.
            GraphDrawing graph = GameObject.Find(V + "Graph").GetComponent<GraphDrawing>();
            VectorLine line = graph.GraphDrScr.vectorLine;
            var colours = (System.Collections.Generic.List<Color>)typeof(VectorLine).GetField("colors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(line);
            graph.Drawing("Upper", new[] { 0.2f, 0.8f, 1.4f, 1.5f, 0.6f }, "u", 0, false, 1f, true);
            Vector2[] p = line.points2.ToArray();
            Assert.Equal(7, p.Length);
            Assert.Equal(graph.graphRed, colours[3]);
            Assert.Equal(0, (p[2].x - p[1].x) * (p[3].y - p[1].y) - (p[2].y - p[1].y) * (p[3].x - p[1].x), 1);
            // Only a lower limit, with every sample above it: nothing is red.
            graph.Drawing("Lower", new[] { 0.8f, 0.9f, 1.4f }, "u", 0.5f, true, 0, false);
            Assert.DoesNotContain(graph.graphRed, colours);

            // Where the locale's decimal separator is a comma, the values and limits read the same.
            TelemData telemetry = UnityEngine.Object.FindObjectOfType<TelemData>();
            telemetry.CreateAlert(out string[] expected);
            Assert.Contains("SolarPanelLeft", expected);
            string[] alerts = null;
            PlayerRun.WithCommaDecimals(() => { telemetry.GetData(); telemetry.CreateAlert(out alerts); });
            Assert.Equal(expected, alerts);
        }
    }
}
