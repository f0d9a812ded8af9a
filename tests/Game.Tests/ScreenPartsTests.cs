using UnityEngine;

// Parts every screen is built from, run frame by frame in this context's engine stand-in (no other test
// here runs its frames): the header's resize, a pulse, the screen measured off Android.
public class ScreenPartsTests : IDisposable
{
	public void Dispose()
	{
		EngineHost.Reset();
	}

	/// <summary>A part on an object that is not yet active, so that its settings are in before it wakes.</summary>
	private static T Part<T>(string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.active = false;
		return go.AddComponent<T>();
	}

	[Fact]
	public void TheHeaderMovesItsAttachedPartsWithItsBorder()
	{
		HeaderPanel header = Part<HeaderPanel>("header");
		header.m_gradientSprite = Part<UISlicedSprite>("gradient");
		header.m_borderSprite = Part<UISlicedSprite>("border");
		Transform attached = new GameObject("attached").transform;
		header.m_attachedTransforms = new[] { attached };
		// Awake sizes the header (no widgets under it: 0 high) to the game list's height.
		header.gameObject.active = true;
		EngineHost.Frame(0.02f);
		Assert.Equal(-HeaderPanel.Sizes.GameList, header.m_borderSprite.transform.localPosition.y);
		Assert.Equal(-HeaderPanel.Sizes.GameList, attached.localPosition.y);

		// over frames that do not add up to the change, the last step lands both on the new height
		header.SetPanelHeight(HeaderPanel.Sizes.Small);
		for (int i = 0; i < 12; ++i)
		{
			EngineHost.Frame(0.03f);
		}
		Assert.Equal(-HeaderPanel.Sizes.Small, header.m_borderSprite.transform.localPosition.y);
		Assert.Equal(-HeaderPanel.Sizes.Small, attached.localPosition.y, 0);
	}

	[Fact]
	public void APulseReachesItsMaxScaleHalfwayThroughItsLength()
	{
		Pulsator pulsator = Part<Pulsator>("pulsing");
		pulsator.m_style = Pulsator.PulseStyle.Loop;
		pulsator.m_secondsPerPulse = 4f;
		pulsator.m_maxScale = new Vector3(2f, 2f, 1f);
		pulsator.gameObject.active = true;
		pulsator.Pulsate();
		EngineHost.Frame(1f);
		Assert.Equal(1.5f, pulsator.transform.localScale.x, 3);
		EngineHost.Frame(1f);
		Assert.Equal(2f, pulsator.transform.localScale.x, 3);
	}

	[Fact]
	public void OffAndroidTheScreenIsMeasuredAt160Dpi()
	{
		EngineHost.Platform = RuntimePlatform.WindowsPlayer;
		Assert.Equal(Screen.width, DisplayMetrics.ScreenWidthDp);
		Assert.Equal(Screen.width / 160f, DisplayMetrics.ScreenWidthInches);
	}
}
