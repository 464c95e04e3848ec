/*
 * Fills one leaderboard row with rank, name and score. The player's own row gets outlines on all
 * three texts and keeps its rank color. Other rows ranked below 4 take the first-, second- or
 * third-place color, and any other rank, including 0 or negative, keeps the current color.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardUserController : MonoBehaviour
{
    public Color mFirstPlaceColor;
    public Color mSecondPlaceColor;
    public Color mThirdPlaceColor;

    public Text mRankText;
    public Text mNameText;
    public Text mScoreText;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Init(int rank, string name, long score, bool isMine = false)
    {
        mRankText.text = rank.ToString();
        mNameText.text = name;
        mScoreText.text = score.ToString();

        if (isMine)
        {
            mRankText.GetComponent<Outline>().enabled = true;
            mNameText.GetComponent<Outline>().enabled = true;
            mScoreText.GetComponent<Outline>().enabled = true;
        }
        else if (rank < 4)
        {
            Color color = mRankText.color;
            if (rank == 1)
                color = mFirstPlaceColor;
            else if (rank == 2)
                color = mSecondPlaceColor;
            else if (rank == 3)
                color = mThirdPlaceColor;
            mRankText.color = color;
        }

        // Names the row's object after its rank, e.g. "2".
        gameObject.name = rank.ToString();
    }
}
