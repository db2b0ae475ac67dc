// Stand-in for Unity's UI (UnityEngine.UI), its event system's click handler
// (UnityEngine.EventSystems) and TextMesh Pro's text (TMPro): the values the console's screen
// shows and the events that its presses raise.
using UnityEngine.Events;

namespace UnityEngine.UI {
  public class Graphic : Behaviour {
    public Color color { get; set; } = Color.white;
  }

  public class Image : Graphic {
    public Sprite sprite { get; set; }
    float fill = 1;

    /// <summary>Kept within 0..1, as in Unity.</summary>
    public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
  }

  public class Text : Graphic {
    public string text { get; set; } = string.Empty;
  }

  public class Selectable : Behaviour {
    public bool interactable { get; set; } = true;
  }

  public class Button : Selectable {
    public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

    public class ButtonClickedEvent : UnityEvent { }
  }

  public class InputField : Selectable {
    public string text { get; set; } = string.Empty;
  }

  public class Slider : Selectable {
    float current;

    public SliderEvent onValueChanged { get; set; } = new SliderEvent();

    /// <summary>A change of value raises onValueChanged, as in Unity.</summary>
    public float value {
      get { return current; }
      set {
        if (current == value) return;
        current = value;
        onValueChanged.Invoke(value);
      }
    }

    public class SliderEvent : UnityEvent<float> { }
  }
}

namespace UnityEngine.EventSystems {
  public interface IPointerClickHandler {
    void OnPointerClick(PointerEventData eventData);
  }

  public class PointerEventData {
    public GameObject pointerEnter { get; set; }
  }
}

namespace TMPro {
  public class TextMeshProUGUI : UnityEngine.UI.Graphic {
    public string text { get; set; } = string.Empty;
  }
}
