/*
 * Stacks items vertically under the first active item. UpdateLayout rebuilds the active list, then
 * puts each item below the previous one by that item's height and bottom padding plus its own top
 * padding; the first item's position is not changed.
 */
using System.Collections.Generic;
using UnityEngine;

public class VerticalLayout : MonoBehaviour
{
	// Member Data
	public List<LayoutItem> m_layoutObjects;
	private List<LayoutItem> m_activeLayoutObjects;
	
	void Awake()
	{
		if (null == m_layoutObjects)
		{
			m_layoutObjects = new List<LayoutItem>();
		}
		
		m_activeLayoutObjects = new List<LayoutItem>();
	}
	
	public void AddItem(LayoutItem item)
	{
		m_layoutObjects.Add(item);
	}
		
	public void RemoveItem(LayoutItem item)
	{
		m_layoutObjects.Remove(item);
	}
	
	public void InsertItem(int index, LayoutItem item)
	{
		m_layoutObjects.Insert(index, item);
	}
	
	public LayoutItem GetItem(int index)
	{
		return m_layoutObjects[index];
	}
	
	public int GetItemIndex(LayoutItem item)
	{
		return m_layoutObjects.IndexOf(item);
	}
	
	public void ClearItems()
	{
		m_layoutObjects.Clear();
	}
	
	public List<LayoutItem> GetLayoutItems()
	{
		return m_layoutObjects;
	}
	
	private void UpdateActiveLayoutObjects()
	{
		m_activeLayoutObjects.Clear();
		
		for (int i = 0, count = m_layoutObjects.Count; i < count; ++i)
		{
			LayoutItem obj = m_layoutObjects[i];
			
			// Inactive items are skipped, so hidden items leave no gap.
			if (obj.gameObject.active)
			{
				m_activeLayoutObjects.Add(obj);
			}
		}
	}
	
	public void UpdateLayout()
	{
		UpdateActiveLayoutObjects();
		
		int objCount = m_activeLayoutObjects.Count;
		if (objCount < 2)
			return;
		
		for (int i = 1; i < objCount; ++i)
		{
			LayoutItem obj = m_activeLayoutObjects[i];
			LayoutItem prevObj = m_activeLayoutObjects[i - 1];
			
			var localPosition = prevObj.transform.localPosition;
			// For example, a previous item at y = 0 with height 40, bottom padding 5 and a next
			// item with top padding 3 puts the next item at y = -48; x and z are copied from the
			// previous item.
			localPosition.y -= prevObj.m_layoutHeight + prevObj.m_paddingBottom + obj.m_paddingTop;
			obj.transform.localPosition = localPosition;
		}
	}
}
