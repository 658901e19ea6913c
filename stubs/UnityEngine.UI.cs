// Stand-in for Unity's UI (UnityEngine.UI): Graphic, Image, Text and Button hold their state; nothing is drawn.
namespace UnityEngine.UI {

	public class Graphic : MonoBehaviour {
		[SerializeField] Color m_Color = Color.white;
		public Color color {
			get { return m_Color; }
			set { m_Color = value; }
		}
	}

	public class Image : Graphic {
		[SerializeField] Sprite m_Sprite;
		public Sprite sprite {
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}
	}

	public class Text : Graphic {
		[SerializeField] string m_Text = "";
		public string text {
			get { return m_Text; }
			set { m_Text = value; }
		}
	}

	public class Button : MonoBehaviour {
		[SerializeField] bool m_Interactable = true;
		public bool interactable {
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}
	}
}
