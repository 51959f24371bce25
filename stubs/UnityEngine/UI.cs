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
	}

	[Serializable]
	public class UnityEvent : UnityEventBase {
		[SerializeField] List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener(UnityAction call) {
			m_Calls.Add(call);
		}

		public void RemoveAllListeners() {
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

		public void AddListener(UnityAction<T0> call) {
			m_Calls.Add(call);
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
		public BaseEventData(EventSystem eventSystem) {
		}
	}

	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) {
		}
	}
}

namespace UnityEngine {
	public class Canvas : Behaviour {
	}

	public class CanvasGroup : Behaviour {
		public bool interactable { get; set; } = true;
		public bool ignoreParentGroups { get; set; }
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
		public virtual Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public abstract class MaskableGraphic : Graphic {
	}

	public class Text : MaskableGraphic {
		[SerializeField] string m_Text = "";

		public virtual string text {
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}

	[Serializable]
	public struct SpriteState {
		public Sprite highlightedSprite { get; set; }
		public Sprite disabledSprite { get; set; }
	}

	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
		public SpriteState spriteState { get; set; }
		public Graphic targetGraphic { get; set; }

		public Image image {
			get { return targetGraphic as Image; }
		}

		/// <summary>interactable, and no CanvasGroup on this object or above it turns interaction off
		/// (a group with ignoreParentGroups stops the search), as in Unity.</summary>
		public virtual bool IsInteractable() {
			if (!interactable)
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

		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class InputField : Selectable {
		[Serializable]
		public class OnChangeEvent : UnityEvent<string> {
		}

		[SerializeField] string m_Text = "";

		/// <summary>Setting a different text sends onValueChanged, as in Unity.</summary>
		public string text {
			get { return m_Text; }
			set {
				string v = value ?? "";
				if (v == m_Text)
					return;
				m_Text = v;
				onValueChanged.Invoke(v);
			}
		}

		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
	}

	public class Dropdown : Selectable {
		[Serializable]
		public class OptionData {
			public OptionData(string text) {
				this.text = text;
			}

			public string text { get; set; }
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int> {
		}

		[SerializeField] int m_Value;

		public List<OptionData> options { get; set; } = new List<OptionData>();

		/// <summary>The chosen index (kept within the options); a change sends onValueChanged.</summary>
		public int value {
			get { return m_Value; }
			set {
				int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (v == m_Value)
					return;
				m_Value = v;
				onValueChanged.Invoke(v);
			}
		}

		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

		public void AddOptions(List<string> options) {
			foreach (string option in options)
				this.options.Add(new OptionData(option));
		}

		public void ClearOptions() {
			options.Clear();
			m_Value = 0;
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		internal Scene(int buildIndex) {
			this.buildIndex = buildIndex;
		}

		public int buildIndex { get; }
	}

	/// <summary>One scene, set by the host.</summary>
	public static class SceneManager {
		static Scene active = new Scene(0);

		static SceneManager() {
			EngineLoop.Resetting += Clear;
		}

		static void Clear() {
			active = new Scene(0);
		}

		public static Scene GetActiveScene() {
			return active;
		}

		/// <summary>Host side: which scene is open (its build index and name).</summary>
		public static void SetActiveScene(int buildIndex, string name) {
			active = new Scene(buildIndex);
		}
	}
}
