/*
 * Manages a vertical list of game rows parented under an NGUI grid and sizes a shared background
 * sprite to fit them. Buttons are added with AddGameButton, and callers then run UpdateCells,
 * which collects the grid's GameListEntry children and sorts them by GameObject name. It styles
 * the first and last rows and grows the background by one cell height per row. When the list is
 * empty it shows a placeholder row instead. Awake must run before any public method, because they
 * all use the cached transforms, list and LayoutItem.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameList : MonoBehaviour
{
    public UIGrid               m_grid;
    public UISlicedSprite       m_backgroundSprite;
    public Transform            m_noActiveGamesButton;

    [HideInInspector]
    public Transform            m_transform;

    private List<GameListEntry> m_gridItems;
    private Transform           m_backgroundTransform;
    /// <summary>
    /// Background Y scale with no rows, read once in Awake; every later height is this value plus
    /// whole cell heights.
    /// </summary>
    private float               m_baseBackgroundScaleY;
    private LayoutItem          m_layoutItem;

    private void Awake()
    {
        m_gridItems = new List<GameListEntry>();
        m_backgroundTransform = m_backgroundSprite.transform;
        m_baseBackgroundScaleY = m_backgroundTransform.localScale.y;
        m_layoutItem = this.GetComponent<LayoutItem>();
        m_transform = this.transform;
    }

    private void Start()
    {
        UpdateCells();
    }

    /// <summary>
    /// Returns true only when the button was newly reparented and this is not the first update;
    /// only that case starts the label and color animations. A button already under the grid
    /// returns false untouched.
    /// </summary>
    public bool AddGameButton( GameListButton gameButton,
                               bool firstUpdate )
    {
        if( gameButton.transform.parent != m_grid.transform )
        {
            gameButton.transform.parent = m_grid.transform;
            // Reparenting keeps the world transform, so the local scale is reset to 1 to match the
            // grid's other cells.
            gameButton.transform.localScale = new Vector3( 1f, 1f, 1f );
            if( !firstUpdate )
            {
                gameButton.AnimateLabel();
                gameButton.ColorTween();
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Linear scan of the grid's children; returns null when no GameListButton has a matching id.
    /// </summary>
    public GameListButton GetGameButton( string gameId )
    {
        foreach( Transform child in m_grid.transform )
        {
            GameListButton gameButton = child.GetComponent<GameListButton>();
            if( gameButton != null && gameButton.m_gameId.Equals( gameId ) )
            {
                return gameButton;
            }
        }
        return null;
    }

    public bool IsEmpty()
    {
        return m_grid.transform.childCount == 0;
    }

    /// <summary>
    /// The sort only decides which entry counts as top and bottom for styling, and it leaves the
    /// grid's child order alone. GameListButton.UpdateButton names each button from its elapsed
    /// time padded to 16 characters, so equal-length digit names sort from most recent to oldest.
    /// </summary>
    public void UpdateCells()
    {
        float cellHeight = m_grid.cellHeight;
        int originalCount = m_grid.transform.childCount;
        m_gridItems.Clear();
        foreach( Transform child in m_grid.transform )
        {
            m_gridItems.Add( child.GetComponent<GameListEntry>() );
        }
        m_gridItems.Sort( CompareGameListEntries );

        // toggle no active games message
        if( null != m_noActiveGamesButton )
        {
            if( m_gridItems.Count == 0 )
            {
                // An empty list reserves one cell of height for the placeholder row. For example,
                // with base 40 and cell height 60 the background becomes 100.
                SetBackgroundScaleY( m_baseBackgroundScaleY + cellHeight );
                m_noActiveGamesButton.gameObject.SetActiveRecursively( true );
                return;
            }
            else
            {
                m_noActiveGamesButton.gameObject.SetActiveRecursively( false );
            }
        }

        // set the backgrounds for the top and bottom
        int bottomIndex = m_gridItems.Count - 1;
        for( int i = 0; i < m_gridItems.Count; i++ )
        {
            GameListButton gameButtonEntry = m_gridItems[i].GetComponent<GameListButton>();
            if( gameButtonEntry == null )
            {
                continue;
            }

            // sync animations for widgets
            if( gameButtonEntry.m_firstUse )
            {
                gameButtonEntry.m_firstUse = false;
                gameButtonEntry.EnableWidgets();
            }

            // hide the separator line on the top entry
            if( i == 0 )
            {
                gameButtonEntry.SetLineEnabled( false );
            }
            else
            {
                gameButtonEntry.SetLineEnabled( true );
            }

            // round the background of the bottom entry
            if( i == bottomIndex )
            {
                gameButtonEntry.SetBackgroundStyle( GameListButton.BackgroundStyle.Rounded );
            }
            else
            {
                gameButtonEntry.SetBackgroundStyle( GameListButton.BackgroundStyle.Rectangular );
            }
        }

        // With base 40, cell height 60 and 3 rows the scale is 40 + 180 = 220. With no placeholder
        // and no rows it stays at the base value.
        SetBackgroundScaleY( m_baseBackgroundScaleY + cellHeight * originalCount );
    }

    /// <summary>
    /// The scale is also copied into the LayoutItem's height so that the surrounding layout spaces
    /// this list by its new size.
    /// </summary>
    public void SetBackgroundScaleY( float scale )
    {
        m_backgroundTransform.localScale = new Vector3( m_backgroundTransform.localScale.x,
                                                        scale,
                                                        m_backgroundTransform.localScale.z );
        m_layoutItem.m_layoutHeight = scale;
        MakePixelPerfect();
    }

    public void MakePixelPerfect()
    {
        m_backgroundSprite.MakePixelPerfect();
    }

    private static int CompareGameListEntries( GameListEntry e1, GameListEntry e2 )
    {
        return e1.gameObject.name.CompareTo( e2.gameObject.name );
    }
}
