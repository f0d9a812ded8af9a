using UnityEngine;

/// <summary>
/// The height record VerticalLayout stacks by. The item's local position is its top edge; the next
/// active item is placed m_layoutHeight + m_paddingBottom + (its own) m_paddingTop below it.
/// Widgets whose height changes at run time write m_layoutHeight themselves; static rows call
/// CalculateHeight once.
/// </summary>
public class LayoutItem : MonoBehaviour
{
	#region Member Data

	/// <summary>
	/// Height of the item in UI units, not counting the paddings.
	/// </summary>
	public float m_layoutHeight;

	/// <summary>
	/// Space kept above this item, below the previous one.
	/// </summary>
	public float m_paddingTop;

	/// <summary>
	/// Space kept below this item, above the next one.
	/// </summary>
	public float m_paddingBottom;

	#endregion

	#region Public Methods

	/// <summary>
	/// Sets m_layoutHeight to the height of the active widgets under this item. An item with no
	/// active widget gets 0.
	/// </summary>
	public void CalculateHeight()
	{
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		m_layoutHeight = Mathf.Round(bounds.size.y);
	}

	#endregion
}
