/*
 * Draws a 360×180 day/night mask for a world minimap and shows the map coordinates under the
 * mouse. Start caches sine and cosine tables for each pixel column and row. Update recomputes the
 * days since J2000 every frame, and it redraws only when simulated time is more than a minute
 * after, or more than a minute before, the last draw. ShadowTexture turns the date into the Sun's
 * position, and DotPixel shades each pixel by how far it faces away from the Sun.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DayNightMiniMap : MonoBehaviour {

    Texture2D texture;
    Text Lat, Long;
    Rect MiniMapRect;

    GameObject TextPanel;

    /// <summary>
    /// Lookup tables are filled once in Start, so the per-pixel loop needs only multiplications and
    /// additions.
    /// </summary>
    float[] sunPos, sinX, cosX, CoslatY, SinlatY;

    /// <summary>
    /// Length of the Sun vector. It scales every dot product in DotPixel, so the width of the
    /// shading ramp depends on it.
    /// </summary>
    float kSunDistance = 10f;

    /// <summary>
    /// One color per pixel, stored row by row with 360 per row. Only alpha is ever written, so RGB
    /// keeps its default of zero.
    /// </summary>
    Color32[] Col;

    double daysSinceJ2000;
    /// <summary>
    /// Together with redrawBefore this marks a two-minute window around the last draw. Time leaving
    /// it in either direction, including a jump backwards, causes a redraw.
    /// </summary>
    DateTime redrawAfter;

    DateTime redrawBefore;
    float dot;

    double MA,  EL,  OE;
    float latS, latC0, latC2;

    double Den, RA, DC, Num;

    float MapX, MapY, Width, Height;

    JulianDate _JD;

    void Start() {
        sunPos = new float[3];
        sinX = new float[360];
        cosX = new float[360];
        CoslatY = new float[180];
        SinlatY = new float[180];
        Col = new Color32[64800];

        texture = new Texture2D(360, 180, TextureFormat.ARGB32, false);
        transform.GetChild(0).GetComponent<RawImage>().texture = texture;

        Lat = transform.GetChild(1).GetComponent<Text>();
        Long = transform.GetChild(2).GetComponent<Text>();
        TextPanel = transform.GetChild(3).gameObject;

        for (int x = 0; x < 360; x++) {//360 for minimap
            // Column 0 is +180° and longitude falls by one degree per column, e.g. x = 90 gives
            // +90°. The sign is negated, as is the Sun longitude, which is computed as GMST minus
            // right ascension.
            float longitude = ((float) x / (360f) - 0.5f) * -360f * (Mathf.PI/180 );
            sinX[x] = Mathf.Sin(longitude);
            cosX[x] = Mathf.Cos(longitude);
        }

        for (int y = 0; y < 180; y++) {//180 for minimap
            // Row 0 is -90° and row 90 is the equator.
            float latitude = ((float) y / (180f) - 0.5f) * 180f * (Mathf.PI/180 );
            SinlatY[y] = Mathf.Sin(latitude);
            CoslatY[y] = Mathf.Cos(latitude);
        }

        _JD = JulianDate.Instance;

        daysSinceJ2000 = (_JD.JulianNumber() - 2451545d);
        redrawAfter = _JD.TimeNow();
        redrawBefore = _JD.TimeNow();

        Vector3[] corners = new Vector3[4];
        GetComponent<RawImage>().rectTransform.GetWorldCorners(corners);
        // World corners 0 and 2 are bottom-left and top-right, so this rect spans the image and is
        // tested directly against Input.mousePosition.
        MiniMapRect = new Rect(corners[0], corners[2] - corners[0]);

        MapX = MiniMapRect.x;
        MapY = MiniMapRect.y;
        Width = MiniMapRect.width;
        Height = MiniMapRect.height;
    }

    void Update() {

        daysSinceJ2000 = (_JD.JulianNumber() - 2451545d);

        if (_JD.TimeNow() > redrawAfter) {
            ShadowTexture();
        } else if (_JD.TimeNow() < redrawBefore) {
            ShadowTexture();
        }

        HoverMouse();
    }

    void HoverMouse() {
        if (MiniMapRect.Contains(Input.mousePosition)) {
            TextPanel.SetActive(true);
            // Linear mapping across the rect: the left edge gives -180°, the centre 0° and the
            // right edge +180°.
            float longitude = (Input.mousePosition.x - MapX) / Width * 360 - 180;
            float latitude = (Input.mousePosition.y - MapY) / Height * 180 - 90;
            Lat.text = "Latitude: " + latitude;
            Long.text = "Longitude: " + longitude;
        } else {
            Lat.text = string.Empty;
            Long.text = string.Empty;
            TextPanel.SetActive(false);
        }
    }

    void ShadowTexture() {

        redrawAfter = _JD.TimeNow().AddMinutes(1d);
        redrawBefore = _JD.TimeNow().AddMinutes(-1d);

        // The modulo applies to the product only, so the mean longitude can exceed 360. EL is
        // reduced again after the correction terms are added.
        double MeanLongitude = 280.46 + 0.9856473803520203 * daysSinceJ2000 % 360d;
        MA = 357.52543 + 0.98560029268264773 * daysSinceJ2000% 360d;
        MA = (Math.PI/180 ) * MA;//radian
        EL = MeanLongitude + 1.915 * System.Math.Sin(MA) + 0.02 * System.Math.Sin(2d * MA);
        EL = EL % 360d;
        EL = (Math.PI/180 ) * EL;
        OE = 23.439 - 0.0000004 * daysSinceJ2000;
        OE = (Math.PI/180 ) * OE;
        Num = System.Math.Cos(OE) * System.Math.Sin(EL);
        Den = System.Math.Cos(EL);
        // Atan only returns -π/2..π/2, so the two corrections below put RA in 0..2π by quadrant,
        // e.g. EL = 180° gives Den = -1 and RA = π.
        RA = System.Math.Atan(Num / Den);

        if (Den < 0d) {
            RA += Math.PI;
        }

        if (Den >= 0d && Num < 0d) {
            RA += 2 * Math.PI;
        }

        // Declination of the Sun, from obliquity and ecliptic longitude.
        DC = System.Math.Asin(System.Math.Sin(OE) * System.Math.Sin(EL));

        // The difference is wrapped by whole turns into -π..π to match the longitude range of the
        // tables.
        RA = _JD.LiveGmst() - RA;

        if (RA < -Math.PI) {
            RA = RA + 2 * Math.PI;
        }
        if (RA > Math.PI) {
            RA = RA - 2 * Math.PI;
        }

        DotPixel((float) RA, (float) DC);

    }

    void DotPixel(float lon, float lat) {
        sunPos[0] = Mathf.Sin(lon) * Mathf.Cos(lat) * kSunDistance;
        sunPos[1] = Mathf.Sin(lat) * kSunDistance;
        sunPos[2] = Mathf.Cos(lon) * Mathf.Cos(lat) * kSunDistance;

        for (int y = 0; y < 180; y++) {//180 for minimap
            latS = SinlatY[y] * sunPos[1];
            latC0 = CoslatY[y] * sunPos[0];
            latC2 = CoslatY[y] * sunPos[2];

            for (int x = 0; x < 360; x++) { //360 for minimap
                // The pixel's unit normal dotted with the Sun vector is positive on the day side;
                // times -255 it is positive only at night. Clamping to 0..120 leaves the day
                // transparent and the night translucent dark. Night reaches full darkness only
                // about 2.7° past the terminator, where 10·cos(angle)·-255 first reaches 120.
                dot = (sinX[x] * latC0 + cosX[x] * latC2 + latS) * -255f;

                if (dot > 120) {
                    dot = 120;
                }
                if (dot < 0) {
                    dot = 0;
                }

                Col[360 * y + x].a = (byte) dot; //360 for minimap

            }
        }
        texture.SetPixels32(Col);
        // False skips mipmap regeneration; the texture was created without mipmaps.
        texture.Apply(false);
    }

}
