/*
 * Fills a taller area with lined paper by cloning the line group below the first one, and widens
 * all three lines through FCGUI.
 */
using System;
using UnityEngine;

public class ChallengeLines : MonoBehaviour
{
    public Transform m_lineGroup;
    public UISprite m_lineOne;
    public UISprite m_lineTwo;
    public UISprite m_lineThree;

    public void Expand(float originalHeight, float targetHeight)
    {
        // For example, an original height of 100 and a target of 280 give Round(2.8) - 1 = 2
        // copies, at offsets 100 and 200. If the target rounds to one height or less, no copies
        // are made.
        var copyAmount = (int)Mathf.Round((targetHeight / originalHeight)) - 1;

        for (var i = 0; i < copyAmount; i++)
        {
            CreateCopy((i + 1) * originalHeight);
        }
    }

    public void ExpandHorizontally(float xExpansion)
    {
        FCGUI.ExpandWidgetHorizontally(m_lineOne, xExpansion, false);
        FCGUI.ExpandWidgetHorizontally(m_lineTwo, xExpansion, false);
        FCGUI.ExpandWidgetHorizontally(m_lineThree, xExpansion, false);
    }

    /// <summary>
    /// The copy takes the group's parent and scale so it matches the first group, and then sits
    /// offset units lower.
    /// </summary>
    private void CreateCopy(float offset)
    {
        var copy = (UnityEngine.Object.Instantiate(m_lineGroup) as Transform);
        copy.parent = m_lineGroup.parent;
        copy.localScale = m_lineGroup.localScale;

        var copyPos = m_lineGroup.localPosition;
        copyPos.y -= offset;
        copy.localPosition = copyPos;
    }
}
