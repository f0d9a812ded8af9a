// Stand-in for the Unity player's scene loading (Unity and the game's scene file are not here): builds the
// game's one scene from SceneController by the public fields of its scripts. Panels and the objects a
// scene has once are one shared object per type; every other field of a component type gets a new child
// of the object that holds the field. Prefabs, fields typed by a base class, arrays and text assets are
// set by name from the short tables below. Used by the player program and by the tests.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class SceneBuilder
{
	// Prefab fields: the components on each prefab's root.
	private static readonly Dictionary<string, Type[]> s_prefabs = new Dictionary<string, Type[]>
	{
		{ "m_categoryWidgetPrefab", new[] { typeof(CategoryWidget), typeof(LayoutItem), typeof(BoxCollider) } },
		{ "m_challengeWidgetPrefab", new[] { typeof(ChallengeWidget), typeof(LayoutItem), typeof(BoxCollider) } },
		{ "m_scoreWidgetPrefab", new[] { typeof(ScoreWidget), typeof(LayoutItem), typeof(BoxCollider) } },
		{ "m_gameListButtonPrefab", new[] { typeof(GameListButton), typeof(GameListEntry), typeof(UIButton), typeof(UIForwardEvents), typeof(BoxCollider) } },
		{ "m_emptySpritePrefab", new[] { typeof(UISlicedSprite) } },
		{ "m_rectangularBackgroundPrefab", new[] { typeof(UISlicedSprite) } },
		{ "m_roundedBackgroundPrefab", new[] { typeof(UISlicedSprite) } },
		{ "m_chatTimePrefab", new[] { typeof(ChatTimeWidget) } },
		{ "m_chatNamePrefab", new[] { typeof(ChatNameWidget) } },
		{ "m_chatMessagePrefab", new[] { typeof(ChatMessageWidget) } },
		{ "m_tilePrefab", new[] { typeof(UILabel) } },
		{ "m_iapShopItemButtonPrefab", new[] { typeof(IAPShopItemButton), typeof(LayoutItem), typeof(BoxCollider) } },
		{ "m_facebookFriendButtonPrefab", new[] { typeof(FacebookFriendButton), typeof(LayoutItem), typeof(UIForwardEvents), typeof(BoxCollider) } },
		{ "m_gameDataFactoryPrefab", new[] { typeof(WKGameDataFactory) } },
	};

	// Fields (by name) or scripts (by type name) whose object also carries other components that the scripts
	// get from it.
	private static readonly Dictionary<string, Type[]> s_companions = new Dictionary<string, Type[]>
	{
		{ "m_scrollBar", new[] { typeof(ScrollBarPositioning) } },
		{ "m_uiPanel", new[] { typeof(UIDraggablePanel) } },
		{ "m_messagePanel", new[] { typeof(UIDraggablePanel), typeof(ClipPositioning) } },
		{ "m_headerWidget", new[] { typeof(LayoutItem) } },
		{ "m_sharingWidget", new[] { typeof(LayoutItem) } },
		{ "m_timeBonusWidget", new[] { typeof(LayoutItem) } },
		{ "m_startGameButton", new[] { typeof(LayoutItem) } },
		{ "m_howToPlayButton", new[] { typeof(LayoutItem) } },
		{ "m_submitButton", new[] { typeof(PixelPerfectWrapper) } },
		{ "m_gameTimer", new[] { typeof(FCAnchor) } },
		{ "m_timeBoostButton", new[] { typeof(FCAnchor) } },
		{ "m_chatInput", new[] { typeof(ChatInputField) } },
		{ "m_acceptButton", new[] { typeof(UIForwardEvents) } },
		{ "m_rejectButton", new[] { typeof(UIForwardEvents) } },
		{ "m_challengeButton", new[] { typeof(UIForwardEvents) } },
		{ "m_categoryBackgroundSprite", new[] { typeof(UIForwardEvents) } },
		{ "m_challengeInputBackgroundSprite", new[] { typeof(UIForwardEvents) } },
		{ "m_challengeResponseBackgroundSprite", new[] { typeof(UIForwardEvents) } },
		{ "m_background", new[] { typeof(UISlicedSprite) } },
		{ "m_answerInput", new[] { typeof(CategoryWidgetInput) } },
		{ "RoundButton", new[] { typeof(UIButton), typeof(BoxCollider) } },
		{ "GameList", new[] { typeof(LayoutItem) } },
		{ "ScoreHeaderWidget", new[] { typeof(LayoutItem) } },
		{ "CategoryPackButton", new[] { typeof(UIButton), typeof(BoxCollider) } },
	};

	// Fields typed by a base class or GameObject that name a shared object.
	private static readonly Dictionary<string, Type> s_links = new Dictionary<string, Type>
	{
		{ "m_incorrectAuthTokenPanel", typeof(IncorrectAuthTokenPanel) },
		{ "m_startGameByEmailPanel", typeof(StartGameByEmailPanel) },
		{ "m_startGameByUsernamePanel", typeof(StartGameByUsernamePanel) },
		{ "m_confirmFacebookGamePanel", typeof(ConfirmFacebookGamePanel) },
		{ "m_rematchPanel", typeof(RematchPanel) },
	};

	// Fields that name the object another panel's field of the same name holds (one timer for the answer panels).
	private static readonly Dictionary<string, Type> s_owned = new Dictionary<string, Type>
	{
		{ "m_gameTimer", typeof(AnswerPanel) },
	};

	// Arrays of components: how many children each gets.
	private static readonly Dictionary<string, int> s_arrays = new Dictionary<string, int>
	{
		{ "m_roundButtons", 3 },
		{ "m_buttons", 6 },
		{ "m_widgetsToEnable", 0 },
	};

	// Panels the scene has as a chain of pages, each naming the next in m_nextPanel (the last names none): how
	// many pages (the scene's count is not in the scripts).
	private static readonly Dictionary<Type, int> s_pages = new Dictionary<Type, int> { { typeof(HowToPlayPanel), 3 } };

	// Labels (holder type.field) that sit in a row which pulses once when the panel starts it, then sends the
	// panel the message named here (the scene sets both on the row).
	private static readonly Dictionary<string, string> s_pulsedRows = new Dictionary<string, string>
	{
		{ "SettingsPanel.m_usernameLabel", "OnUsernamePulsatorFinished" },
		{ "SettingsPanel.m_emailLabel", "OnEmailPulsatorFinished" },
		{ "SettingsPanel.m_passwordLabel", "OnPasswordPulsatorFinished" },
	};

	// Values the scene's inspector gives, by holder type and field: the chat button pulses until its chat is read,
	// the timer until it is reset, a time bonus once; the time's-up label's text; the game-list row's colour tween
	// tells its row when it ends.
	private static readonly Dictionary<string, Action<Component>> s_settings = new Dictionary<string, Action<Component>>
	{
		{ "TimesUpWidget.m_label", c => ((UILabel)c).text = "Time's up!" },
		{ "ChatButton.m_pulsator", Pulse(Pulsator.PulseStyle.Loop) },
		{ "GameTimer.m_pulsator", Pulse(Pulsator.PulseStyle.Loop) },
		{ "SubmitCompleteAnswersPanel.m_pulsator", Pulse(Pulsator.PulseStyle.OneShot) },
		{ "SubmitIncompleteAnswersPanel.m_pulsator", Pulse(Pulsator.PulseStyle.OneShot) },
		{ "GameListButton.m_colorTween", c => { ColorTween t = (ColorTween)c; t.m_notificationTarget = c.transform.parent.gameObject; t.m_notificationMessage = "OnColorTweenFinished"; } },
	};

	private static Action<Component> Pulse(Pulsator.PulseStyle style)
	{
		return c => { Pulsator p = (Pulsator)c; p.m_style = style; p.m_numberOfPulses = 1; p.m_secondsPerPulse = 1f; p.m_maxScale = new Vector3(1.1f, 1.1f, 1f); };
	}

	// Fields (by name, or holder type.field) whose object sits under another field's object of the same holder, as
	// in the scene (a checkmark in its box, a caption on its button, the share card's parts on the card).
	private static readonly Dictionary<string, string> s_parents = new Dictionary<string, string>
	{
		{ "ScreenshotCreator.m_roundLabel", "m_card" },
		{ "ScreenshotCreator.m_categoryLabel", "m_card" },
		{ "ScreenshotCreator.m_yourAnswerLabel", "m_card" },
		{ "ScreenshotCreator.m_theirAnswerLabel", "m_card" },
		{ "ScreenshotCreator.m_requiredTiles", "m_card" },
		{ "ScreenshotCreator.m_bonusTiles", "m_card" },
		{ "m_checkmark", "m_checkbox" },
		{ "m_playButtonLabel", "m_playButton" },
		{ "m_facebookLinkCheckSprite", "m_facebookWidgetForEmailAccounts" },
		{ "m_automaticPostingEmailCheckSprite", "m_facebookWidgetForEmailAccountsAutoPost" },
		{ "m_automaticPostingFacebookCheckSprite", "m_facebookWidgetForFacebookAccounts" },
	};

	// GameObject fields that name the object holding them (events forwarded to the panel itself).
	private static readonly HashSet<string> s_self = new HashSet<string> { "m_buttonForwardEventsTarget" };

	// The scene's singletons, made whether or not a field names them (found by tag or by their own Awake).
	private static readonly Type[] s_singletons =
	{
		typeof(SocialCoreManager), typeof(FCFacebookManager), typeof(PushManager), typeof(AdManager),
		typeof(CategoricalPurchaseManager),
	};

	private const int MAX_DEPTH = 8;

	private readonly Dictionary<Type, int> m_pageCounts = new Dictionary<Type, int>();
	private readonly Dictionary<Type, Component> m_shared = new Dictionary<Type, Component>();
	private readonly List<Component> m_sharedOrder = new List<Component>();
	private GameObject m_root;

	public SceneController SceneController { get; private set; }
	public SocialCoreManager SocialCoreManager { get { return (SocialCoreManager)m_shared[typeof(SocialCoreManager)]; } }
	public TransitionManager TransitionManager { get { return (TransitionManager)Shared(typeof(TransitionManager)); } }

	/// <summary>
	/// Builds the scene (inactive), sets the server root, then wakes it: the tagged managers first, then the
	/// other objects; panels stay inactive until the TransitionManager shows them.
	/// </summary>
	public void Build(string serverRoot)
	{
		m_root = new GameObject("UI Root");
		m_root.active = false;

		foreach (Type singleton in s_singletons)
		{
			Shared(singleton);
		}
		SceneController = (SceneController)Shared(typeof(SceneController));

		// Scripts only the scene file places: the token count on the shop and tokens screens, the remove-ads
		// button's caption, and the shop's category packs 1..5 (the server stand-in's, 50 tokens each).
		Child(Shared(typeof(ShopPanel)), "m_tokenCount", typeof(TokenCount), false, 1);
		((UILabel)Child(((ShopPanel)Shared(typeof(ShopPanel))).m_removeAdsButton, "m_removeAdsLabel", typeof(UILabel), false, 1)).text = "remove ads";
		Child(Shared(typeof(IAPShopPanel)), "m_tokenCount", typeof(TokenCount), false, 1);
		for (int i = 1; i <= 5; ++i)
		{
			CategoryPackButton pack = (CategoryPackButton)Child(Shared(typeof(ShopPanel)), "m_categoryPack" + i, typeof(CategoryPackButton), false, 1);
			pack.m_itemId = i;
			pack.m_cost = 50;
			pack.m_name = "Pack " + i;
		}

		m_shared[typeof(SocialCoreManager)].gameObject.tag = "SocialCoreManager";
		m_shared[typeof(FCFacebookManager)].gameObject.tag = "FCFacebookManager";
		if (!string.IsNullOrEmpty(serverRoot))
		{
			SocialCoreManager.m_serverRoot = serverRoot;
		}

		m_root.active = true;
		foreach (Component component in new List<Component>(m_sharedOrder))
		{
			if (!(component is TransitionPanel) && !(component is SceneController))
			{
				component.gameObject.SetActiveRecursively(true);
			}
		}
		SceneController.gameObject.SetActiveRecursively(true);
	}

	public Component Shared(Type type)
	{
		Component component;
		if (m_shared.TryGetValue(type, out component))
		{
			return component;
		}
		GameObject go = new GameObject(type.Name);
		go.active = false;
		go.transform.parent = m_root.transform;
		component = go.AddComponent(type);
		m_shared[type] = component;
		m_sharedOrder.Add(component);
		Fill(component, false, 0);
		return component;
	}

	private Component Page(Type type)
	{
		GameObject go = new GameObject(type.Name);
		go.active = false;
		go.transform.parent = m_root.transform;
		Component page = go.AddComponent(type);
		Fill(page, false, 0);
		return page;
	}

	private static bool IsShared(Type type)
	{
		return (typeof(TransitionPanel).IsAssignableFrom(type) && type != typeof(TransitionPanel))
			|| type == typeof(TransitionManager) || type == typeof(HeaderPanel) || type == typeof(SceneController)
			|| type == typeof(ResolutionSetup) || type == typeof(ScreenshotCreator) || (type.Assembly == typeof(SceneController).Assembly && type.Name.EndsWith("Manager"));
	}

	private void Fill(Component component, bool inPrefab, int depth)
	{
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.IsInitOnly || field.GetValue(component) != null && !field.FieldType.IsArray)
			{
				continue;
			}
			object value = ValueFor(component, field, inPrefab, depth);
			if (value != null)
			{
				field.SetValue(component, value);
			}
		}
		// An input shows its text in the label named after it (m_answerInput, m_answerInputLabel).
		foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			FieldInfo labelField = component.GetType().GetField(field.Name + "Label");
			UIInput input = field.GetValue(component) as UIInput;
			if (input != null && labelField != null && labelField.FieldType == typeof(UILabel))
			{
				input.label = (UILabel)labelField.GetValue(component);
			}
		}
	}

	private object ValueFor(Component holder, FieldInfo field, bool inPrefab, int depth)
	{
		Type type = field.FieldType;
		string name = field.Name;

		if (type == typeof(TextAsset))
		{
			// The scripts' hidden API key assets: placeholder text (the server stand-in accepts any).
			return new TextAsset(name);
		}
		if (s_self.Contains(name))
		{
			return holder.gameObject;
		}
		if (name == "m_notificationTarget")
		{
			// A tween or pulsator tells no one when it ends unless the scene names the target (s_settings, s_pulsedRows).
			return null;
		}
		Type linked;
		if (s_links.TryGetValue(name, out linked))
		{
			if (inPrefab)
			{
				return null;
			}
			Component shared = Shared(linked);
			return type == typeof(GameObject) ? (object)shared.gameObject : shared;
		}
		Type owner;
		if (s_owned.TryGetValue(name, out owner) && holder.GetType() != owner && !inPrefab)
		{
			Component shared = Shared(owner);
			FieldInfo ownerField = owner.GetField(name);
			if (ownerField.GetValue(shared) == null)
			{
				ownerField.SetValue(shared, ValueFor(shared, ownerField, false, 0));
			}
			return ownerField.GetValue(shared);
		}
		if (type == typeof(Transform) && name.EndsWith("Prefab"))
		{
			Type[] components;
			return s_prefabs.TryGetValue(name, out components) ? MakePrefab(name, components, depth) : null;
		}
		if (type.IsArray && typeof(Component).IsAssignableFrom(type.GetElementType()))
		{
			int count;
			if (!s_arrays.TryGetValue(name, out count) || depth >= MAX_DEPTH)
			{
				return null;
			}
			Array array = Array.CreateInstance(type.GetElementType(), count);
			// Rows with an item id are the category packs in order (0 = everyone's).
			FieldInfo itemId = type.GetElementType().GetField("m_itemId");
			for (int i = 0; i < count; ++i)
			{
				object element = Child(holder, name + i, type.GetElementType(), inPrefab, depth);
				array.SetValue(element, i);
				if (itemId != null)
				{
					itemId.SetValue(element, i);
				}
			}
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
		{
			// Unity serializes a public list the scene leaves unset as an empty list.
			return Activator.CreateInstance(type);
		}
		if (!typeof(Component).IsAssignableFrom(type) && type != typeof(GameObject))
		{
			return null;
		}
		int pages;
		if (name == "m_nextPanel" && type == holder.GetType() && s_pages.TryGetValue(type, out pages))
		{
			m_pageCounts[type] = m_pageCounts.TryGetValue(type, out int made) ? made + 1 : 2;
			return m_pageCounts[type] <= pages ? Page(type) : null;
		}
		if (IsShared(type))
		{
			return inPrefab ? null : Shared(type);
		}
		if (type == typeof(TransitionPanel) || type.IsAbstract || depth >= MAX_DEPTH)
		{
			return null;
		}
		// A script on the same object, or a game script on an object above, is the one meant.
		Component near = type == typeof(Transform) || type == typeof(GameObject) ? null : holder.GetComponent(type);
		for (Transform up = holder.transform.parent; near == null && up != null && type.Assembly == typeof(SceneController).Assembly; up = up.parent)
		{
			near = up.GetComponent(type);
		}
		if (near != null && near != holder)
		{
			return near;
		}
		string finished;
		if (s_pulsedRows.TryGetValue(holder.GetType().Name + "." + name, out finished))
		{
			Pulsator row = (Pulsator)Child(holder, name + "Row", typeof(Pulsator), inPrefab, depth);
			row.m_notificationTarget = holder.gameObject;
			row.m_notificationMessage = finished;
			Pulse(Pulsator.PulseStyle.OneShot)(row);
			return Child(row, name, type, inPrefab, depth + 1);
		}
		return Child(holder, name, type, inPrefab, depth);
	}

	private object Child(Component holder, string name, Type type, bool inPrefab, int depth)
	{
		GameObject child = inPrefab ? EngineHost.NewPrefab(name, holder.gameObject) : new GameObject(name);
		if (!inPrefab)
		{
			child.active = false;
			child.transform.parent = holder.transform;
			string parentField;
			if (s_parents.TryGetValue(holder.GetType().Name + "." + name, out parentField) || s_parents.TryGetValue(name, out parentField))
			{
				object parent = holder.GetType().GetField(parentField).GetValue(holder);
				child.transform.parent = parent is GameObject ? ((GameObject)parent).transform : ((Component)parent).transform;
			}
		}
		if (type == typeof(GameObject))
		{
			return child;
		}
		Component component = type == typeof(Transform) ? null : child.AddComponent(type);
		Type[] companions;
		if (s_companions.TryGetValue(name, out companions) || s_companions.TryGetValue(type.Name, out companions))
		{
			foreach (Type companion in companions)
			{
				Fill(child.AddComponent(companion), inPrefab, depth + 1);
			}
		}
		if (component == null)
		{
			return child.transform;
		}
		Fill(component, inPrefab, depth + 1);
		Action<Component> setting;
		if (s_settings.TryGetValue(holder.GetType().Name + "." + name, out setting))
		{
			setting(component);
		}
		return component;
	}

	private Transform MakePrefab(string name, Type[] components, int depth)
	{
		GameObject prefab = EngineHost.NewPrefab(name);
		foreach (Type type in components)
		{
			Fill(prefab.AddComponent(type), true, depth + 1);
		}
		return prefab.transform;
	}
}
