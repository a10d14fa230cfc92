// Stand-in for HSBColor, the colour script the pickers use: a colour as hue, saturation and
// brightness (each 0..1, a hue of 0 and of 1 both red) with alpha, made from a Color and turned
// back into one by the usual hexcone maths.
using UnityEngine;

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

    public HSBColor(Color col)
    {
        float max = Mathf.Max(col.r, Mathf.Max(col.g, col.b));
        float min = Mathf.Min(col.r, Mathf.Min(col.g, col.b));
        float d = max - min;
        h = 0f;
        if (d > 0f)
        {
            if (max == col.r)
                h = Mathf.Repeat((col.g - col.b) / d, 6f) / 6f;
            else if (max == col.g)
                h = ((col.b - col.r) / d + 2f) / 6f;
            else
                h = ((col.r - col.g) / d + 4f) / 6f;
        }
        s = max > 0f ? d / max : 0f;
        b = max;
        a = col.a;
    }

    public Color ToColor()
    {
        float sector = Mathf.Repeat(h, 1f) * 6f;
        int i = (int)sector;
        float f = sector - i;
        float p = b * (1f - s);
        float q = b * (1f - s * f);
        float t = b * (1f - s * (1f - f));
        switch (i)
        {
            case 0: return new Color(b, t, p, a);
            case 1: return new Color(q, b, p, a);
            case 2: return new Color(p, b, t, a);
            case 3: return new Color(p, q, b, a);
            case 4: return new Color(t, p, b, a);
            default: return new Color(b, p, q, a);
        }
    }
}
