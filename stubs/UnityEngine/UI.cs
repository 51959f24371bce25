// Stand-in for Unity UI (uGUI: UnityEngine.UI, Canvas, CanvasGroup, CanvasRenderer), UnityEvent
// (UnityEngine.Events), the pointer handlers (UnityEngine.EventSystems) and the scene manager
// (UnityEngine.SceneManagement): plain components that keep their state in fields and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>Listeners added at run time (Unity's persistent, inspector-set calls are not modelled).</summary>
	[Serializable]
	public abstract class UnityEventBase {
		public abstract void RemoveAllListeners();
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		[SerializeField] List<UnityAction> m_Calls = new List<UnityAction>();

		public UnityEvent() {
		}

		public void AddListener(UnityAction call) {
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction call) {
			m_Calls.Remove(call);
		}

		public override void RemoveAllListeners() {
			m_Calls.Clear();
		}

		/// <summary>Calls every listener, in the order they were added.</summary>
		public void Invoke() {
			foreach (UnityAction call in m_Calls.ToArray())
				if (call != null)
					call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase {
		[SerializeField] List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

		public UnityEvent() {
		}

		public void AddListener(UnityAction<T0> call) {
			m_Calls.Add(call);
		}

		public void RemoveListener(UnityAction<T0> call) {
			m_Calls.Remove(call);
		}

		public override void RemoveAllListeners() {
			m_Calls.Clear();
		}

		public void Invoke(T0 arg0) {
			foreach (UnityAction<T0> call in m_Calls.ToArray())
				if (call != null)
					call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler {
	}

	public interface IPointerDownHandler : IEventSystemHandler {
		void OnPointerDown(PointerEventData eventData);
	}

	public abstract class UIBehaviour : MonoBehaviour {
	}

	/// <summary>No raycasting: the host calls the handlers itself.</summary>
	public class EventSystem : UIBehaviour {
	}

	public class BaseEventData {
		readonly EventSystem m_EventSystem;

		public BaseEventData(EventSystem eventSystem) {
			m_EventSystem = eventSystem;
		}

		public bool used { get; private set; }

		public void Use() {
			used = true;
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}

		public Vector2 position { get; set; }
	}
}

namespace UnityEngine {
	public class Canvas : Behaviour {
	}

	public class CanvasGroup : Behaviour {
		[SerializeField] float m_Alpha = 1f;
		[SerializeField] bool m_Interactable = true;
		[SerializeField] bool m_BlocksRaycasts = true;
		[SerializeField] bool m_IgnoreParentGroups;

		public float alpha {
			get { return m_Alpha; }
			set { m_Alpha = Mathf.Clamp01(value); }
		}

		public bool interactable {
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public bool blocksRaycasts {
			get { return m_BlocksRaycasts; }
			set { m_BlocksRaycasts = value; }
		}

		public bool ignoreParentGroups {
			get { return m_IgnoreParentGroups; }
			set { m_IgnoreParentGroups = value; }
		}
	}

	public class CanvasRenderer : Component {
		[SerializeField] float m_Alpha = 1f;

		public void SetAlpha(float alpha) {
			m_Alpha = alpha;
		}

		public float GetAlpha() {
			return m_Alpha;
		}
	}
}

namespace UnityEngine.UI {
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour {
		[SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);

		public virtual Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public abstract class MaskableGraphic : Graphic {
	}

	public class Text : MaskableGraphic {
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public Font font {
			get { return m_Font; }
			set { m_Font = value; }
		}

		public int fontSize {
			get { return m_FontSize; }
			set { m_FontSize = value; }
		}

		public FontStyle fontStyle {
			get { return m_FontStyle; }
			set { m_FontStyle = value; }
		}

		public TextAnchor alignment {
			get { return m_Alignment; }
			set { m_Alignment = value; }
		}
	}

	public class Image : MaskableGraphic {
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite {
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount {
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}

	[Serializable]
	public struct SpriteState {
		[SerializeField] Sprite m_HighlightedSprite;
		[SerializeField] Sprite m_PressedSprite;
		[SerializeField] Sprite m_SelectedSprite;
		[SerializeField] Sprite m_DisabledSprite;

		public Sprite highlightedSprite {
			get { return m_HighlightedSprite; }
			set { m_HighlightedSprite = value; }
		}

		public Sprite pressedSprite {
			get { return m_PressedSprite; }
			set { m_PressedSprite = value; }
		}

		public Sprite selectedSprite {
			get { return m_SelectedSprite; }
			set { m_SelectedSprite = value; }
		}

		public Sprite disabledSprite {
			get { return m_DisabledSprite; }
			set { m_DisabledSprite = value; }
		}
	}

	public class Selectable : UIBehaviour {
		[SerializeField] bool m_Interactable = true;
		[SerializeField] SpriteState m_SpriteState;
		[SerializeField] Graphic m_TargetGraphic;

		public bool interactable {
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public SpriteState spriteState {
			get { return m_SpriteState; }
			set { m_SpriteState = value; }
		}

		public Graphic targetGraphic {
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public Image image {
			get { return m_TargetGraphic as Image; }
			set { m_TargetGraphic = value; }
		}

		/// <summary>interactable, and no CanvasGroup on this object or above it turns interaction off
		/// (a group with ignoreParentGroups stops the search), as in Unity.</summary>
		public virtual bool IsInteractable() {
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup>();
				if (group != null && group.enabled) {
					if (!group.interactable)
						return false;
					if (group.ignoreParentGroups)
						break;
				}
			}
			return true;
		}
	}

	public class Button : Selectable {
		[Serializable]
		public class ButtonClickedEvent : UnityEvent {
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick {
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}
	}

	public class InputField : Selectable {
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {
		}

		[Serializable]
		public class SubmitEvent : UnityEvent<string> {
		}

		[SerializeField] string m_Text = "";
		[SerializeField] Text m_TextComponent;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();

		/// <summary>Setting a different text sends onValueChanged, as in Unity.</summary>
		public string text {
			get { return m_Text; }
			set {
				string v = value ?? "";
				if (v == m_Text)
					return;
				m_Text = v;
				if (m_TextComponent != null)
					m_TextComponent.text = v;
				m_OnValueChanged.Invoke(v);
			}
		}

		public Text textComponent {
			get { return m_TextComponent; }
			set { m_TextComponent = value; }
		}

		public OnChangeEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public SubmitEvent onEndEdit {
			get { return m_OnEndEdit; }
			set { m_OnEndEdit = value; }
		}
	}

	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			[SerializeField] string m_Text;
			[SerializeField] Sprite m_Image;

			public OptionData() {
			}

			public OptionData(string text) {
				m_Text = text;
			}

			public OptionData(Sprite image) {
				m_Image = image;
			}

			public OptionData(string text, Sprite image) {
				m_Text = text;
				m_Image = image;
			}

			public string text {
				get { return m_Text; }
				set { m_Text = value; }
			}

			public Sprite image {
				get { return m_Image; }
				set { m_Image = value; }
			}
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> {
		}

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;
		[SerializeField] Text m_CaptionText;
		[SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

		public List<OptionData> options {
			get { return m_Options; }
			set { m_Options = value; RefreshShownValue(); }
		}

		/// <summary>The chosen index (kept within the options); a change sends onValueChanged.</summary>
		public int value {
			get { return m_Value; }
			set {
				int v = m_Options.Count == 0 ? 0 : Mathf.Clamp(value, 0, m_Options.Count - 1);
				if (v == m_Value)
					return;
				m_Value = v;
				RefreshShownValue();
				m_OnValueChanged.Invoke(v);
			}
		}

		public Text captionText {
			get { return m_CaptionText; }
			set { m_CaptionText = value; }
		}

		public DropdownEvent onValueChanged {
			get { return m_OnValueChanged; }
			set { m_OnValueChanged = value; }
		}

		public void AddOptions(List<OptionData> options) {
			m_Options.AddRange(options);
			RefreshShownValue();
		}

		public void AddOptions(List<string> options) {
			foreach (string option in options)
				m_Options.Add(new OptionData(option));
			RefreshShownValue();
		}

		public void ClearOptions() {
			m_Options.Clear();
			m_Value = 0;
			RefreshShownValue();
		}

		/// <summary>Shows the chosen option's text in the caption, if there is one.</summary>
		public void RefreshShownValue() {
			if (m_CaptionText == null)
				return;
			m_CaptionText.text = m_Value >= 0 && m_Value < m_Options.Count ? (m_Options[m_Value].text ?? "") : "";
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		readonly int m_BuildIndex;
		readonly string m_Name;

		internal Scene(int buildIndex, string name) {
			m_BuildIndex = buildIndex;
			m_Name = name;
		}

		public int buildIndex {
			get { return m_BuildIndex; }
		}

		public string name {
			get { return m_Name ?? ""; }
		}

		public bool IsValid() {
			return true;
		}
	}

	/// <summary>One scene, set by the host; LoadScene only records the request.</summary>
	public static class SceneManager {
		static Scene active = new Scene(0, "Main");

		/// <summary>Every LoadScene call, as "index" or name, in order.</summary>
		public static readonly List<string> LoadRequests = new List<string>();

		static SceneManager() {
			EngineLoop.Resetting += Clear;
		}

		static void Clear() {
			active = new Scene(0, "Main");
			LoadRequests.Clear();
		}

		public static Scene GetActiveScene() {
			return active;
		}

		/// <summary>Host side: which scene is open (its build index and name).</summary>
		public static void SetActiveScene(int buildIndex, string name) {
			active = new Scene(buildIndex, name);
		}

		public static void LoadScene(int sceneBuildIndex) {
			LoadRequests.Add(sceneBuildIndex.ToString());
			Debug.Log("SceneManager.LoadScene(" + sceneBuildIndex + ")");
		}

		public static void LoadScene(string sceneName) {
			LoadRequests.Add(sceneName);
			Debug.Log("SceneManager.LoadScene(\"" + sceneName + "\")");
		}
	}
}
