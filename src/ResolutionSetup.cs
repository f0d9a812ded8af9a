using UnityEngine;

/// <summary>
/// Each variant loads from Resources on first access and is cached; only the variants that are read
/// get loaded.
/// </summary>
[System.Serializable]
public class AtlasDefinition
{
    public UIAtlas m_referenceAtlas;
    public string m_sdAtlasName;
    public string m_hdAtlasName;
    public string m_udAtlasName;

    private UIAtlas m_sdAtlas;
    private UIAtlas m_hdAtlas;
    private UIAtlas m_udAtlas;

    public UIAtlas SDAtlas
    {
        get
        {
            if (null != m_sdAtlas)
            {
                return m_sdAtlas;
            }
            
            // The name must be a Resources path to a prefab holding a UIAtlas; if not, the cast
            // yields null and GetComponent throws.
            m_sdAtlas = (Resources.Load(m_sdAtlasName) as GameObject).GetComponent<UIAtlas>();
            return m_sdAtlas;
        }
    }
    
    public UIAtlas HDAtlas
    {
        get
        {
            if (null != m_hdAtlas)
            {
                return m_hdAtlas;
            }
            
            m_hdAtlas = (Resources.Load(m_hdAtlasName) as GameObject).GetComponent<UIAtlas>();
            return m_hdAtlas;
        }
    }

    public UIAtlas UDAtlas
    {
        get
        {
            if (null != m_udAtlas)
            {
                return m_udAtlas;
            }
            
            m_udAtlas = (Resources.Load(m_udAtlasName) as GameObject).GetComponent<UIAtlas>();
            return m_udAtlas;
        }
    }
}

/// <summary>
/// Same lazy, cached loading as AtlasDefinition, for fonts.
/// </summary>
[System.Serializable]
public class FontDefinition
{
    public UIFont m_referenceFont;
    public string m_sdFontName;
    public string m_hdFontName;
    public string m_udFontName;

    private UIFont m_sdFont;
    private UIFont m_hdFont;
    private UIFont m_udFont;

    public UIFont SDFont
    {
        get
        {
            if (null != m_sdFont)
            {
                return m_sdFont;
            }
            
            m_sdFont = (Resources.Load(m_sdFontName) as GameObject).GetComponent<UIFont>();
            return m_sdFont;
        }
    }
    
    public UIFont HDFont
    {
        get
        {
            if (null != m_hdFont)
            {
                return m_hdFont;
            }
            
            m_hdFont = (Resources.Load(m_hdFontName) as GameObject).GetComponent<UIFont>();
            return m_hdFont;
        }
    }
    
    public UIFont UDFont
    {
        get
        {
            if (null != m_udFont)
            {
                return m_udFont;
            }
            
            m_udFont = (Resources.Load(m_udFontName) as GameObject).GetComponent<UIFont>();
            return m_udFont;
        }
    }
}


/*
* Make sure any game element of UIWidgetContainer type is inside child (not root) of root view.
*/
public class ResolutionSetup : MonoBehaviour
{
    public enum ScaleMode
    {
        None,   // fixed for ios
        Width,  // pretty much useless...
        MostConstrained
    }

    public enum AtlasQuality
    {
        StandardDefinition,
        HighDefinition,
        UltraHighDefinition,
        Automatic
    }

    public ScaleMode    m_scaleMode = ScaleMode.MostConstrained;

    public int          m_manualWidth = 320;    // 320 is width of iPhone, iPod touch (in portrait mode)

    public AtlasQuality m_atlasQuality;
    private AtlasQuality m_currentAtlasQuality;
    public AtlasDefinition[] m_atlasDefinitions;
    public FontDefinition[] m_fontDefinitions;

    public string m_screenshotAtlasName;
    public string m_screenshotBackgroundAtlasName;
    private UIAtlas m_screenshotAtlas;
    private UIAtlas m_screenshotBackgroundAtlas;

    private float m_scaleFactor = 1.0f;

    /// <summary>
    /// The root scale is fixed first; after that, every reference atlas and font is redirected.
    /// </summary>
    void Awake()
    {
        SetRootScale(m_scaleMode, m_manualWidth);
        SetAtlasQuality(m_atlasQuality);
    }

    void OnDisable()
    {
    }

    public float GetScaleFactor()
    {
        return m_scaleFactor;
    }

    void SetRootScale(ScaleMode scaleMode, int baseWidth)
    {
        UIRoot uiRoot = GetComponent<UIRoot>();

        // The factor starts as the height ratio and keeps it under None or when height is the
        // tighter side.
        float heightScaleFactor = (float)Screen.height / (float)uiRoot.manualHeight;
        m_scaleFactor = heightScaleFactor;

        // This checks the field, not the parameter; Awake passes the field, so both agree.
        if (ScaleMode.None == m_scaleMode)
        {
            return;
        }

        float widthScaleFactor = (float)Screen.width / (float)baseWidth;
        
        // MostConstrained takes the smaller ratio so the base width always fits on screen. At
        // 480x800 with manualHeight 480 and baseWidth 320, height gives 1.667 and width gives 1.5,
        // so width wins.
        if ((ScaleMode.Width == scaleMode) || (heightScaleFactor > widthScaleFactor))
        {
            // easy case just pick width for scaling OR 
            // (we don't wanna scale by height so we need to determine which side is bigger and therefore if not width, it's height)
            int requiredHeight = (int)Mathf.Round((float)Screen.height / widthScaleFactor);
            uiRoot.manualHeight = requiredHeight;

            m_scaleFactor = widthScaleFactor;
        }
    }

    private void SetAtlasQuality(AtlasQuality quality)
    {
        if (AtlasQuality.Automatic == quality)
        {
            quality = GetAutomaticAtlasQuality();
        }

        // This stores the resolved quality, never Automatic; the screenshot getters depend on it.
        m_currentAtlasQuality = quality;

        // Every reference is redirected to the same tier; a tier that is not chosen is never
        // loaded.
        if (AtlasQuality.StandardDefinition == quality)
        {
            for (int i = 0, c = m_atlasDefinitions.Length; i < c; i++)
            {
                m_atlasDefinitions[i].m_referenceAtlas.replacement = m_atlasDefinitions[i].SDAtlas;
            }

            for (int i = 0, c = m_fontDefinitions.Length; i < c; i++)
            {
                m_fontDefinitions[i].m_referenceFont.replacement = m_fontDefinitions[i].SDFont;
            }
        }
        else if (AtlasQuality.HighDefinition == quality)
        {
            for (int i = 0, c = m_atlasDefinitions.Length; i < c; i++)
            {
                m_atlasDefinitions[i].m_referenceAtlas.replacement = m_atlasDefinitions[i].HDAtlas;
            }

            for (int i = 0, c = m_fontDefinitions.Length; i < c; i++)
            {
                m_fontDefinitions[i].m_referenceFont.replacement = m_fontDefinitions[i].HDFont;
            }
        }
        else if (AtlasQuality.UltraHighDefinition == quality)
        {
            for (int i = 0, c = m_atlasDefinitions.Length; i < c; i++)
            {
                m_atlasDefinitions[i].m_referenceAtlas.replacement = m_atlasDefinitions[i].UDAtlas;
            }

            for (int i = 0, c = m_fontDefinitions.Length; i < c; i++)
            {
                m_fontDefinitions[i].m_referenceFont.replacement = m_fontDefinitions[i].UDFont;
            }
        }
    }

    public static AtlasQuality GetAutomaticAtlasQuality()
    {
        // The width is in pixels in the current orientation: below 400 gives SD, 400 to 999 gives
        // HD, 1000 and up gives UD. For example, 480 gives HD and 1080 gives UD.
        int screenWidth = Screen.width;

        if (screenWidth < 400)
        {
            return AtlasQuality.StandardDefinition;
        }

        if (screenWidth < 1000)
        {
            return AtlasQuality.HighDefinition;
        }

        return AtlasQuality.UltraHighDefinition;
    }

    public UIAtlas GetScreenshotAtlas()
    {
        // Only allows standard definition and HD (not UD).
        if (m_currentAtlasQuality == AtlasQuality.HighDefinition)
        {
            // Requires at least one atlas definition; under HD the already replaced first atlas is
            // reused.
            return m_atlasDefinitions[0].HDAtlas;
        }
        
        // Application will crash if atlas is destroyed and then set again, so only load atlas once.
        if (null != m_screenshotAtlas)
        {
            return m_screenshotAtlas;
        }

        // Under SD and UD the separate screenshot atlas is loaded once and shared.
        m_screenshotAtlas = (Resources.Load(m_screenshotAtlasName) as GameObject).GetComponent<UIAtlas>();
        return m_screenshotAtlas;
    }

    public void DestroyScreenshotAtlas()
    {
        if (m_screenshotAtlas != null)
        {
            // Simply destroying the asset in Unity won't cause anything bad to happen (only GC will happen at some point in time).
            // So we are going to set our previous value to null in this case.
            m_screenshotAtlas = null;
        }
    }

    public UIAtlas GetScreenshotBackgroundAtlas()
    {
        // Only allows standard definition and HD (not UD).
        if (m_currentAtlasQuality == AtlasQuality.HighDefinition)
        {
            // Requires at least two atlas definitions.
            return m_atlasDefinitions[1].HDAtlas;
        }
        
        // Application will crash if atlas is destroyed and then set again, so only load atlas once.
        if (null != m_screenshotBackgroundAtlas)
        {
            return m_screenshotBackgroundAtlas;
        }
        
        m_screenshotBackgroundAtlas = (Resources.Load(m_screenshotBackgroundAtlasName) as GameObject).GetComponent<UIAtlas>();
        return m_screenshotBackgroundAtlas;
    }

    public void DestroyScreenshotBackgroundAtlas()
    {
        if (m_screenshotBackgroundAtlas != null)
        {
            // Simply destroying the asset in Unity won't cause anything bad to happen (only GC will happen at some point in time).
            // So we are going to set our previous value to null in this case.
            m_screenshotBackgroundAtlas = null;
        }
    }
}
