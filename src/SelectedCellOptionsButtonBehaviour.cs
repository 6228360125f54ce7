/*
 * Every frame, keeps a button's ring, icon, label and own sprite in the button's colour, using the
 * running TweenColor value when one is active, and copies the button's enabled state to the ring.
 * Ring clicks, enabled or not, are forwarded to the button's own UIButtonClick.
 */
using UnityEngine;
using KingdomsClient;

public class SelectedCellOptionsButtonBehaviour : MonoBehaviour
{
	private GameObject m_ring;
	private GameObject m_icon;
	private GameObject m_label;

	void Start()
	{
		// The children are looked up once at Start, and the icon must sit under Ring.
		m_ring = TransformHelpers.FindIncludingInactive(transform, "Ring").gameObject;
		m_icon = TransformHelpers.FindIncludingInactive(m_ring.transform, "Sprite").gameObject;
		m_label = TransformHelpers.FindIncludingInactive(transform, "Label").gameObject;

		UIButtonClick ringButtonClick = m_ring.GetComponent<UIButtonClick>();
		ringButtonClick.OnClicked = OnComponentClicked;
		ringButtonClick.OnClickedDisabled = OnComponentClicked;
		UpdateColor();
	}

	void Update()
	{
		UpdateColor();
	}
	
	private void UpdateColor()
	{
		m_ring.GetComponent<UIButton>().isEnabled = GetComponent<UIButton>().isEnabled;

		Color buttonColor = (GetComponent<TweenColor>() != null && GetComponent<TweenColor>().enabled) ? GetComponent<TweenColor>().value : GetComponent<UIWidget>().color;
		m_ring.GetComponent<UISprite>().color = buttonColor;
		m_icon.GetComponent<UISprite>().color = buttonColor;
		m_label.GetComponent<UILabel>().color = buttonColor;
		GetComponent<UISprite>().color = buttonColor;
	}

	private void OnComponentClicked(GameObject button)
	{
		GetComponent<UIButtonClick>().OnClick();
	}
}
