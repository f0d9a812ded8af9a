using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of letter tiles, one per letter, centred on this object, with the round's multiplier mark
/// after the last tile. The panels show the required letters in one widget and the bonus letters in
/// another. In the second round (index 1) the bonus letters score double; in the third (index 2) the
/// required letters score double and the bonus letters triple (FCUtility.CalculateScore).
/// </summary>
public class LetterTileWidget : MonoBehaviour
{
	#region Member Data

	/// <summary>
	/// One tile: a background sprite with a label under it that shows the letter.
	/// </summary>
	public Transform m_tilePrefab;

	/// <summary>
	/// Distance between the centres of neighbouring tiles.
	/// </summary>
	public float m_tileSpacing = 28f;

	/// <summary>
	/// Shows "x2" or "x3" after the tiles; hidden when the letters have no multiplier.
	/// </summary>
	public UILabel m_multiplierLabel;

	private List<Transform> m_tiles = new List<Transform>();

	#endregion

	#region Public Methods

	/// <summary>
	/// Shows one tile per letter. doubleScore marks the letters "x2", tripleScore marks them "x3";
	/// triple wins if both are set.
	/// </summary>
	public void Initialize(string letters, bool doubleScore, bool tripleScore)
	{
		if (null == letters)
		{
			letters = string.Empty;
		}

		int letterCount = letters.Length;
		// Tiles are centred on this object: with 3 letters and spacing 28 they sit at -28, 0 and 28.
		float firstTileX = -(letterCount - 1) * m_tileSpacing / 2f;

		for (int i = 0; i < letterCount; ++i)
		{
			Transform tile = GetTile(i);
			tile.gameObject.SetActiveRecursively(true);
			tile.localPosition = new Vector3(Mathf.Round(firstTileX + i * m_tileSpacing), 0f, 0f);

			UILabel letterLabel = tile.GetComponentInChildren<UILabel>();
			if (null != letterLabel)
			{
				letterLabel.text = letters.Substring(i, 1).ToUpper();
			}
		}

		// Tiles left over from a round with more letters are hidden, not destroyed.
		for (int i = letterCount, count = m_tiles.Count; i < count; ++i)
		{
			m_tiles[i].gameObject.SetActiveRecursively(false);
		}

		if (null != m_multiplierLabel)
		{
			bool hasMultiplier = doubleScore || tripleScore;
			m_multiplierLabel.gameObject.SetActiveRecursively(hasMultiplier);
			if (hasMultiplier)
			{
				m_multiplierLabel.text = tripleScore ? "x3" : "x2";

				Vector3 position = m_multiplierLabel.transform.localPosition;
				position.x = Mathf.Round(-firstTileX + m_tileSpacing);
				m_multiplierLabel.transform.localPosition = position;
			}
		}
	}

	#endregion

	#region Private Methods

	private Transform GetTile(int index)
	{
		while (m_tiles.Count <= index)
		{
			Transform tile = Instantiate(m_tilePrefab, Vector3.zero, Quaternion.identity) as Transform;
			tile.parent = transform;
			// Re-parenting keeps world scale, so the local scale is reset.
			tile.localScale = new Vector3(1f, 1f, 1f);
			m_tiles.Add(tile);
		}
		return m_tiles[index];
	}

	#endregion
}
