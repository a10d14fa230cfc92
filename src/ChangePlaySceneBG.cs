/*
 * Colors a sprite for one zone of the play board, reading saved color strings from PlayerPrefs and
 * falling back to built-in defaults. Refresh runs on every enable, so a zone picks up saved colors
 * whenever it reappears. Line and outline colors are derived from the board color rather than
 * stored.
 */
using PriveLio;
using UnityEngine;

public class ChangePlaySceneBG : MonoBehaviour
{
    public enum ZONE
    {
        BG,
        CELL,
        LINE,
        CELL_OUT_LINE
    }

    /// <summary>
    /// Set per instance to pick which branch of Refresh colors this sprite.
    /// </summary>
    public ZONE zone;

    private tk2dBaseSprite bg;

    private Color bgColor = new Color(1f, 1f, 1f);
    /// <summary>
    /// Light gray used as the board color when no saved colors exist.
    /// </summary>
    private Color cellColor = new Color(235f / 255f, 235f / 255f, 235f / 255f);

    #region MonoBehaviour
    private void Awake()
    {
        this.bg = this.gameObject.GetComponent<tk2dBaseSprite>();
    }

    private void OnEnable()
    {
        this.Refresh();
    }
    #endregion

    #region
    public void Refresh()
    {
        switch (this.zone)
        {
            case ZONE.BG:
                // Saved colors apply only when both keys exist; if either is missing, every zone
                // uses the defaults.
                if (PlayerPrefs.HasKey("PlayBGColor") && PlayerPrefs.HasKey("PlayBoardBGColor"))
                {
                    this.bg.color = PlayerPrefs.GetString("PlayBGColor").StringToColor();
                }
                else
                    this.bg.color = this.bgColor;
                break;
            case ZONE.CELL:
                if (PlayerPrefs.HasKey("PlayBGColor") && PlayerPrefs.HasKey("PlayBoardBGColor"))
                {
                    this.bg.color = PlayerPrefs.GetString("PlayBoardBGColor").StringToColor();
                }
                else
                    this.bg.color = this.cellColor;
                break;
            case ZONE.LINE:
                Color line_color;
                if (PlayerPrefs.HasKey("PlayBGColor") && PlayerPrefs.HasKey("PlayBoardBGColor"))
                    line_color = PlayerPrefs.GetString("PlayBoardBGColor").StringToColor();
                else
                    line_color = this.cellColor;

                // Each channel is averaged with 0.7, pulling grid lines toward mid gray; the
                // default board channel 235/255 ≈ 0.92 becomes (0.92 + 0.7) * 0.5 ≈ 0.81.
                line_color.r = (line_color.r + 0.7f) * 0.5f;
                line_color.g = (line_color.g + 0.7f) * 0.5f;
                line_color.b = (line_color.b + 0.7f) * 0.5f;
                line_color.a = 1f;
                this.bg.color = line_color;
                break;
            case ZONE.CELL_OUT_LINE:
                Color cell_out_line_color;
                if (PlayerPrefs.HasKey("PlayBGColor") && PlayerPrefs.HasKey("PlayBoardBGColor"))
                    cell_out_line_color = PlayerPrefs.GetString("PlayBoardBGColor").StringToColor();
                else
                    cell_out_line_color = this.cellColor;

                // A board with at least two channels above 0.6 counts as light and gets a
                // near-black outline, so the default board (all ≈ 0.92) gets 0.1 gray, while a
                // darker board gets 0.9 gray.
                if ((cell_out_line_color.r > 0.6f && cell_out_line_color.g > 0.6f) ||
                    (cell_out_line_color.g > 0.6f && cell_out_line_color.b > 0.6f) ||
                    (cell_out_line_color.b > 0.6f && cell_out_line_color.r > 0.6f))
                {
                    this.bg.color = new Color(0.1f, 0.1f, 0.1f, 1f);
                }
                else
                {
                    this.bg.color = new Color(0.9f, 0.9f, 0.9f, 1f);
                }
                break;
            default:
                this.bg.color = this.bgColor;
                break;
        }
    }

    public void SetColor(Color color)
    {
        this.bg.color = color;
    }

    public Color GetColor()
    {
        return this.bg.color;
    }

    /// <summary>
    /// Applies the same two-of-three-channels-above-0.6 rule as the outline zone, here to the
    /// sprite's current color; e.g. (0.9, 0.7, 0.2) is light and (0.9, 0.3, 0.2) is dark.
    /// </summary>
    public bool IsDark()
    {
        Color bg_color = this.bg.color;
        if ((bg_color.r > 0.6f && bg_color.g > 0.6f) ||
            (bg_color.g > 0.6f && bg_color.b > 0.6f) ||
            (bg_color.b > 0.6f && bg_color.r > 0.6f))
            return false;
        return true;
    }
    #endregion
}
