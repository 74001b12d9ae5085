// Stand-in for the Unity engine's UI graphics (UnityEngine.UI): Graphic, MaskableGraphic, Image and Text keep their values and draw nothing.
namespace UnityEngine.UI
{
	public interface ICanvasElement { }
	public interface ILayoutElement { }
	public interface ILayoutController { }
	public interface ILayoutGroup : ILayoutController { }

	public abstract class Graphic : UnityEngine.EventSystems.UIBehaviour, ICanvasElement
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] protected Material m_Material;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }

		/// <summary>
		/// Both do nothing here. In Unity they mark the graphic for a layout or mesh rebuild.
		/// </summary>
		public virtual void SetLayoutDirty() { }
		public virtual void SetVerticesDirty() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
	}

	public class TextGenerator
	{
		public void Invalidate() { }
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] int m_FontSize = 14;
		readonly TextGenerator m_TextCache = new TextGenerator();

		public virtual string text { get { return m_Text; } set { m_Text = value ?? string.Empty; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextGenerator cachedTextGenerator { get { return m_TextCache; } }
	}
}
