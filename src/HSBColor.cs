/*
 * Stores a colour as hue, saturation, brightness and alpha, each in 0..1 with hue a fraction of a
 * full turn, and converts to and from Unity's RGB Color. FromColor finds the hue sector from the
 * largest channel; ToColor rebuilds the channels from six 60-degree sectors and clamps them. Lerp
 * takes the shorter way round the hue circle, and when one side is black or grey it borrows the
 * other side's hue, so a fade toward grey does not sweep through unrelated hues.
 */
using System;
using UnityEngine;

[Serializable]
public struct HSBColor
{
    public float h;
    public float s;
    public float b;
    public float a;

    public HSBColor(float h, float s, float b, float a)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = a;
    }

    public HSBColor(float h, float s, float b)
    {
        this.h = h;
        this.s = s;
        this.b = b;
        this.a = 1f;
    }

    public HSBColor(Color col)
    {
        HSBColor temp = FromColor(col);
        h = temp.h;
        s = temp.s;
        b = temp.b;
        a = temp.a;
    }

    public static HSBColor FromColor(Color color)
    {
        // Alpha passes through unchanged; black returns early with hue, saturation and brightness
        // all 0.
        HSBColor r = new HSBColor(0f, 0f, 0f, color.a);

        float R = color.r;
        float G = color.g;
        float B = color.b;

        float max = Mathf.Max(R, Mathf.Max(G, B));

        if (max <= 0)
        {
            return r;
        }

        float min = Mathf.Min(R, Mathf.Min(G, B));
        float dif = max - min;

        // Grey (all channels equal) has no hue and keeps 0. Example: (1, 0.5, 0) has red as max
        // and green above blue, so hue = 0.5 / 1 * 60 = 30 degrees, stored as about 0.083, with
        // saturation 1 and brightness 1.
        if (max > min)
        {
            if (G == max)
            {
                r.h = (B - R) / dif * 60f + 120f;
            }
            else if (B == max)
            {
                r.h = (R - G) / dif * 60f + 240f;
            }
            else if (B > G)
            {
                r.h = (G - B) / dif * 60f + 360f;
            }
            else
            {
                r.h = (G - B) / dif * 60f;
            }

            if (r.h < 0)
            {
                r.h = r.h + 360f;
            }
        }
        else
        {
            r.h = 0;
        }

        r.h *= 1.0f / 360f;
        // Saturation is the channel spread relative to the largest channel; brightness is the
        // largest channel.
        r.s = (dif / max) * 1f;
        r.b = max;
        return r;
    }

    public static Color ToColor(HSBColor hsbColor)
    {
        float r = hsbColor.b;
        float g = hsbColor.b;
        float b = hsbColor.b;
        if (hsbColor.s != 0)
        {
            float max = hsbColor.b;
            float dif = hsbColor.b * hsbColor.s;
            float min = hsbColor.b - dif;

            // In each 60-degree sector one channel sits at max, one at min, and the third ramps
            // between them. Example: h 30, b 1, s 1 gives min 0 and dif 1, so g = 30 / 60 = 0.5,
            // which rebuilds (1, 0.5, 0).
            float h = hsbColor.h * 360f;             

            if (h < 60f)
            {
                r = max;
                g = h * dif / 60f + min;
                b = min;
            }
            else if (h < 120f)
            {
                r = -(h - 120f) * dif / 60f + min;
                g = max;
                b = min;
            }
            else if (h < 180f)
            {
                r = min;
                g = max;
                b = (h - 120f) * dif / 60f + min;
            }
            else if (h < 240f)
            {
                r = min;
                g = -(h - 240f) * dif / 60f + min;
                b = max;
            }
            else if (h < 300f)
            {
                r = (h - 240f) * dif / 60f + min;
                g = min;
                b = max;
            }
            else if (h <= 360f)
            {
                r = max;
                g = min;
                b = -(h - 360f) * dif / 60 + min;
            }
            else
            {
                // A hue above 1 (over 360 degrees) produces black.
                r = 0;
                g = 0;
                b = 0;
            }
        }

        // Clamping keeps each channel in 0..1 even when the brightness or saturation input lies
        // outside that range.
        return new Color(Mathf.Clamp01(r), Mathf.Clamp01(g), Mathf.Clamp01(b), hsbColor.a);
    }

    public Color ToColor()
    {
        return ToColor(this);
    }

    public override string ToString()
    {
        return "H:" + h + " S:" + s + " B:" + b;
    }

    public static HSBColor Lerp(HSBColor a, HSBColor b, float t)
    {
        float h,s;

        //check special case were a or b is almost grayscale
        if (a.b == 0)
        {
            //a is almost black
            h = b.h;
            s = b.s;
        }
        else if (b.b == 0)
        {
            //b is almost black
            h = a.h;
            s = a.s;
        }
        else
        {
            if (a.s == 0)
            {
                //a is almost grayscale
                h = b.h;
            }
            else if(b.s == 0)
            {
                //b is almost grayscale
                h = a.h;
            }
            else
            {
                //a and b are not almost grayscale
                float angle = Mathf.LerpAngle(a.h * 360, b.h * 360, t);
                while (angle < 0f) angle += 360f;
                while (angle > 360f) angle -= 360f;
                // LerpAngle takes the shorter arc, so 350 to 10 degrees passes through 0. It can
                // return values outside 0..360, and the loops above wrap them back before the
                // division.
                h = angle / 360f;
            }
            // Saturation is blended only when neither side is black; a black endpoint takes the
            // other side's hue and saturation outright.
            s = Mathf.Lerp(a.s, b.s, t);
        }

        return new HSBColor(h, s, Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
    }
}
