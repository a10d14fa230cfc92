/*
 * Drives one level button: SetData stores a level and a listener object, then UpdateLevel sets the
 * lock icon, collider, number label, star row and tint from that level's saved record. Clicks are
 * passed to the listener as an OnClickLevel message that carries the level.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class LevelHandler : MonoBehaviour
{
    /// <summary>
    /// Each value is used as an index into stateColors, so the order here must match the order of
    /// that array.
    /// </summary>
    private enum STATE_COLOR
    {
        RUNNING,
        CLEARED,
        PERPECT
    }

    public GameObject lockIcon;

    public tk2dSprite upSprite;
    public tk2dSprite downSprite;

    public tk2dTextMesh number;
    public GameObject[] stars;
    
    readonly Color[] stateColors = new Color[]{ 
        new Color(0.86f, 0.6f, 0.13f, 1),      //running
        new Color(0.21f, 0.75f, 0.67f, 1),      //cleared
        new Color(0.88f, 0.29f, 0.36f, 1)};      //perpect

    GameObject eventListener;
    Data.Level levelData;
    string orgSpriteName;

    public Data.Level LevelData
    {
        get { return levelData; }
        private set { levelData = value; }
    }

    void Awake()
    {
    }

    /// <summary>
    /// Redraws at once, so calling it again with another level refreshes the same button.
    /// </summary>
    public void SetData(GameObject listener, Data.Level data)
    {
        Debugger.Assert(data != null);

        levelData = data;
        this.eventListener = listener;

        UpdateLevel();
    }

	/// <summary>
	/// With no listener set the click is dropped; otherwise SendMessage calls OnClickLevel on the
	/// listener object's components.
	/// </summary>
	void OnClickLevel(tk2dUIItem item)
	{
        if (eventListener != null)
        {
			eventListener.SendMessage("OnClickLevel", LevelData);
        }
	}

    void UpdateLevel()
    {
        #region Authority By State

        // Level num 0 is never locked, and no level is locked while the current package's
        // isAllLevelLocked is false; only otherwise does record.locked decide.
        bool isLocked;
        
        if (levelData.num == 0)
        {
            isLocked = false;
        }
        else if(DataContainer<Data.Root>.Data.currentPackage.isAllLevelLocked == false)
        {
            isLocked = false;
        }
        else
        {
            isLocked = levelData.record.locked;
        }

        lockIcon.SetActive(isLocked);

        // A locked button turns off its collider, hides the number and stars, greys upSprite and
        // returns early, so downSprite keeps its previous colour.
        if (isLocked)
        {
            GetComponent<BoxCollider>().enabled = false;
            number.gameObject.SetActive(false);
            stars[0].transform.parent.gameObject.SetActive(false);
            upSprite.color = new Color(0.45f, 0.48f, 0.50f, 1);
            return;
        }
        else
        {
            GetComponent<BoxCollider>().enabled = true;
            number.gameObject.SetActive(true);
            // num is zero-based, so num 0 is labelled "1".
            number.text = (levelData.num + 1).ToString();
            number.Commit();

            // A best of 0 or less counts as never cleared: the star row is hidden and the running
            // colour is used.
            if (levelData.record.best > 0)
            {
                stars[0].transform.parent.gameObject.SetActive(true);
                // 3 stars pick the PERPECT colour and 1 or 2 the cleared one; any other count only
                // logs a warning and leaves upSprite's colour unchanged, yet ShowStars still runs
                // with that count.
                int countStar = Data.LevelExtentions.CountStar(levelData, levelData.record.best);

                switch (countStar)
                {
                    case 3:
                        {
                            upSprite.color = stateColors[(int)STATE_COLOR.PERPECT];
                            break;
                        }
                    case 1:
                    case 2:
                        {
                            upSprite.color = stateColors[(int)STATE_COLOR.CLEARED];
                            break;
                        }
                    default:
                        {
                            Debug.LogWarning("Unknown level score.");
                            break;
                        }
                }

                ShowStars(countStar);
            }
            else
            {
                stars[0].transform.parent.gameObject.SetActive(false);
                upSprite.color = stateColors[(int)STATE_COLOR.RUNNING];
            }
        }
        
        downSprite.color = upSprite.color;

        #endregion
    }

    /// <summary>
    /// Shows the first starCount stars and hides the rest, spacing the shown ones by the first
    /// star's rendered width plus 0.05 so the row is centred on local x 0.
    /// </summary>
    void ShowStars(int starCount)
    {
        float width = stars[0].renderer.bounds.size.x;
        // Starts the row left of centre. For example, width 0.3 and 3 stars give offset -(0.6 +
        // 0.1) / 2 = -0.35, and a step of 0.35 places them at x = -0.35, 0 and 0.35.
        float offset = (width * (starCount - 1) + 0.05f * (starCount - 1)) * -0.5f;

        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starCount)
            {
                stars[i].SetActive(true);

                Vector3 v = stars[i].transform.localPosition;
                v.x = (offset + (width + 0.05f) * i);
                stars[i].transform.localPosition = v;
            }
            else
            {
                stars[i].SetActive(false);
            }
        }
    }
}
