/*
 * Builds recoloured copies of readable textures. Tint keeps each pixel's saturation, brightness
 * and alpha but replaces its hue with that of the given colour. Highlight draws an outline in the
 * given colour around opaque shapes, growing one ring per pass, with optional fading in the outer
 * rings. Both methods probe one pixel first and return null, with a log message, when the texture
 * cannot be read.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class Texture2DTools
{
    public static Texture2D Tint(this Texture2D texture, Color color)
    {
        HSBColor colorHSB = HSBColor.FromColor(color);
        try
        {
            // Reading a pixel throws UnityException when the texture has no CPU read access; this
            // probe turns that into a null result.
            texture.GetPixel(0, 0).ToString();
        }
        catch (UnityException e)
        {
            Debug.Log("Enable 'Read/Write Enabled' for texture '" + texture.name + "'");
            return null;
        }

        Texture2D newTexture = new Texture2D(texture.width, texture.height, texture.format, false);
        newTexture.SetPixels(
            texture.GetPixels().Select(delegate(Color n)
            {
                HSBColor colorhsb = HSBColor.FromColor(n);
                // Only the hue changes; grey and black pixels have saturation 0, so ToColor
                // ignores the hue and they stay as they were.
                colorhsb.h = colorHSB.h;
                return colorhsb.ToColor();
            }).ToArray()
        );

        newTexture.wrapMode = texture.wrapMode;
        newTexture.Apply();
        return newTexture;
    }

    public static Texture2D Highlight(this Texture2D texture, Color color, int thickness, int fade, float fadeEndTransparency)
    {
        Texture2D highlighted;
        try
        {
            texture.GetPixel(0, 0).ToString();
        }
        catch (UnityException e)
        {
            Debug.Log("Enable 'Read/Write Enabled' for texture '" + texture.name + "'");
            return null;
        }

        highlighted = new Texture2D(texture.width, texture.height, texture.format, false);
        highlighted.SetPixels(texture.GetPixels());
        highlighted.wrapMode = texture.wrapMode;

        Color colorStep = color;
        Color endColor = color;
        endColor.a = fadeEndTransparency;
        // Alpha threshold that splits opaque pixels from transparent ones.
        float filter = 0.5f;
        HashSet<Vector2> alreadySeen = new HashSet<Vector2>();
        for(int i = 0 ; i < thickness ; ++i)
        {
            // The last fade passes move the colour toward the end colour. Example: with thickness
            // 4 and fade 2, pass 2 uses t = 1 - 2/3 ≈ 0.33 and pass 3 uses t = 1 - 1/3 ≈ 0.67.
            if(i >= thickness - fade)
            {
                color.a = (thickness - i) / (float)(fade + 1);
                color = Color.Lerp(colorStep, endColor, 1.0f - color.a);
            }
            // Scans 2x2 blocks, shifted by one pixel on odd passes so the block borders alternate.
            // A block mixing opaque and transparent pixels lies on an edge. Pixels set in one pass
            // are read by the next, so the outline grows outward pass by pass.
            for(int x = i % 2 ; x < highlighted.height - ((i % 2) == 1 ? 2 : 1) ; x += 2)
            {
                for(int y = i % 2 ; y < highlighted.width - ((i % 2) == 1 ? 2 : 1) ; y += 2)
                {
                    Color[] pixels = highlighted.GetPixels(y, x, 2, 2);
                    if(pixels.Any(n => n.a > filter) && pixels.Any(n => n.a <= filter))
                    {
                        Vector2[] pixelsPos = {
                            new Vector2(y, x),
                            new Vector2(y + 1, x),
                            new Vector2(y, x + 1),
                            new Vector2(y + 1, x + 1),
                        };
                        for(int pixelPosI = 0 ; pixelPosI < pixelsPos.Length ; ++pixelPosI)
                        {
                            if(pixels[pixelPosI].a <= filter
                            && alreadySeen.Contains(pixelsPos[pixelPosI]) == false)
                            {
                                // Adds the colour to the existing pixel, and marks the pixel so
                                // later passes do not add to it again.
                                highlighted.SetPixel((int)(pixelsPos[pixelPosI].x), (int)(pixelsPos[pixelPosI].y), pixels[pixelPosI] + color);
                                alreadySeen.Add(pixelsPos[pixelPosI]);
                            }
                        }
                    }
                }
            }
        }

        highlighted.Apply();
        return highlighted;
    }

}
