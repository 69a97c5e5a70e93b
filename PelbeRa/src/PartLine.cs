/*
 * Draws a three-point Vectrosity line from the edge of an info box to a selected part, as seen by
 * a second camera. ConstantDrawing picks the box side facing the screen centre, draws once and
 * starts UpdateLine. UpdateLine redraws every 0.02 s until the next ConstantDrawing or
 * DeletePartLine stops it. The first two points form a 100-unit horizontal stub, and the third
 * lands on the part.
 */
using UnityEngine;
using Vectrosity;
using System.Collections;
using System.Collections.Generic;

public class PartLine : MonoBehaviour
{
    public Camera secCamera;
    private VectorLine linePoints;
    public RectTransform colouredOverlay;
    public RectTransform infoBox;
    WaitForSeconds Wait = new WaitForSeconds(0.02f);

    List<Vector2> points = new List<Vector2>();

    /// <summary>
    /// Stub used when the box is on the right half of the screen: from the local origin to 100
    /// units left.
    /// </summary>
    private Vector2 leftP = new Vector2(0f, 0f);
    private Vector2 leftP2 = new Vector2(-100f, 0f);
    private Vector2 partV = new Vector2(0f, 0f);
    private Vector2 partScrPos;
    private float x1;
    private float y1;
    private float x2;
    private float y2;
    private Transform target;

    void Awake()
    {

    }

    public void ConstantDrawing(Transform selPartTransf)
    {
        // Ends any earlier UpdateLine, so only one part is followed at a time.
        StopAllCoroutines();

        linePoints = GetComponent<VectorObject2D>().vectorLine;

        points.Clear();
        linePoints.active = true;

        // A part without a Renderer draws nothing, though the line has already been made active
        // with an empty point list.
        if (selPartTransf.gameObject.GetComponent<Renderer>() != null)
        {
            // With the box on the right half the stub points left; otherwise it starts at twice
            // the box's xMax and points 100 units right.
            if (infoBox.transform.position.x > (Screen.width / 2))
            {
                points.Add(leftP);
                points.Add(leftP2);

                x1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).x;
                y1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).y;
                // x2 and y2 are the part's offset from the camera's pixel centre; a part at (800,
                // 300) in a 1280×720 view gives (160, -60).
                x2 = x1 - 0.5f * this.secCamera.pixelWidth;
                y2 = y1 - 0.5f * this.secCamera.pixelHeight;

                // This first point leaves out x2 and y2; UpdateLine adds them from its first
                // redraw on.
                partV.x = -(infoBox.transform.localPosition.x) + infoBox.rect.xMax;
                partV.y = -(infoBox.transform.localPosition.y);

                points.Add(partV);

                linePoints.points2 = points;

                linePoints.Draw();

                StartCoroutine(UpdateLine(selPartTransf));
            }
            else
            {
                Vector2 rightP = new Vector2(infoBox.rect.xMax * 2, 0f);
                Vector2 rightP2 = new Vector2((infoBox.rect.xMax * 2) + 100, 0f);
                points.Add(rightP);
                points.Add(rightP2);

                x1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).x;
                y1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).y;
                x2 = x1 - 0.5f * this.secCamera.pixelWidth;
                y2 = y1 - 0.5f * this.secCamera.pixelHeight;

                partV.x = -(infoBox.transform.localPosition.x) + infoBox.rect.xMax;
                partV.y = -(infoBox.transform.localPosition.y);

                points.Add(partV);

                linePoints.points2 = points;

                linePoints.Draw();

                StartCoroutine(UpdateLine(selPartTransf));
            }
        }
    }

    /// <summary>
    /// Runs until stopped and re-decides the side on each pass; it overwrites points[0] to
    /// points[2] in place, so ConstantDrawing must have filled all three first.
    /// </summary>
    IEnumerator UpdateLine(Transform selPartTransf)
    {
        while (true)
        {
            if (infoBox.transform.position.x > (Screen.width / 2))
            {
                // The wait comes before each redraw, so updates happen at most once per 0.02 s.
                yield return Wait;

                points[0] = leftP;
                points[1] = leftP2;

                x1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).x;
                y1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).y;
                x2 = x1 - 0.5f * this.secCamera.pixelWidth;
                y2 = y1 - 0.5f * this.secCamera.pixelHeight;

                // The third point is the part's offset from the view centre minus the box's local
                // position, shifted by xMax to the box's edge.
                partV.x = x2 - (infoBox.transform.localPosition.x) + infoBox.rect.xMax;
                partV.y = y2 - (infoBox.transform.localPosition.y);

                points[2] = partV;

                linePoints.points2 = points;

                linePoints.Draw();
            }
            else
            {
                yield return Wait;

                Vector2 rightP = new Vector2(infoBox.rect.xMax * 2, 0f);
                Vector2 rightP2 = new Vector2((infoBox.rect.xMax * 2) + 100, 0f);

                points[0] = rightP;
                points[1] = rightP2;

                x1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).x;
                y1 = this.secCamera.WorldToScreenPoint(selPartTransf.gameObject.GetComponent<Renderer>().bounds.center).y;
                x2 = x1 - 0.5f * this.secCamera.pixelWidth;
                y2 = y1 - 0.5f * this.secCamera.pixelHeight;

                partV.x = x2 - (infoBox.transform.localPosition.x) + infoBox.rect.xMax;
                partV.y = y2 - (infoBox.transform.localPosition.y);

                points[2] = partV;

                linePoints.points2 = points;

                linePoints.Draw();
            }
        }
    }

    public void DeletePartLine()
    {
        StopAllCoroutines();

        // The VectorLine is fetched again, so this also works when ConstantDrawing never ran.
        linePoints = GetComponent<VectorObject2D>().vectorLine;

        points.Clear();
        linePoints.active = false;
    }
}
