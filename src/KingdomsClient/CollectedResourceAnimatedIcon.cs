/*
 * Flies a collected resource's sprite from a world position to that resource's counter in the top
 * panel. The constructor works out both endpoints once. Update eases between them over one second,
 * then destroys the game object and returns true so its owner can drop it.
 */
using KingdomsRealm;
using UnityEngine;

namespace KingdomsClient
{
    public class CollectedResourceAnimatedIcon : AnimatedIcon2D
    {
        private const float AnimationTime = 1.0f;

        private readonly float m_startTime;
        private readonly Vector2 m_startPos;
        private readonly Vector2 m_targetPos;

        public CollectedResourceAnimatedIcon(ResourceType resource, Vector3 startPos)
            : base(ClientRealm.RealmUISettings.GridCellIconPrefab)
        {
            // Converts the world point to screen pixels measured from the centre of the screen.
            m_startPos = Camera.main.WorldToScreenPoint(startPos) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0.0f);

            GameObject topPanelObject = GameObject.Find("TopPanel");

            // Needs a "TopPanel" object with a child named "Sprite (<resource>)". If either lookup
            // finds nothing, the constructor throws.
            Transform topSprite = topPanelObject.transform.FindChild("Sprite (" + resource.ToString() + ")").transform;
            Vector3 originalScale = topSprite.transform.localScale;
            // Parenting the sprite under the UI camera for a moment makes localPosition read in
            // the camera's space. The sprite is then put back and its scale restored, because
            // changing the parent can change localScale.
            topSprite.parent = UICamera.currentCamera.transform;
            m_targetPos = topSprite.transform.localPosition;
            topSprite.parent = topPanelObject.transform;
            topSprite.localScale = originalScale;

            m_startTime = Time.time;
            m_gameObject.GetComponent<UISprite>().spriteName = resource.ToString();
        }

        public override bool Update()
        {
            // Quarter-sine easing cubed, so the icon starts slowly and arrives at full speed. At
            // 0.5 s, t = sin(π/4)³ ≈ 0.354; t reaches 1 once a full second has passed.
            float t = Mathf.Pow(Mathf.Sin((Mathf.PI * 0.5f) * Mathf.Clamp01((Time.time - m_startTime) / AnimationTime)), 3.0f);
            Vector2 pos = Vector2.Lerp(m_startPos, m_targetPos, t);
            m_gameObject.transform.localPosition = new Vector3(pos.x, pos.y, -1f) / NGUIHelpers.UIScale;

            bool isDone = t >= 1.0f;
            if (isDone)
            {
                Object.Destroy(m_gameObject);
            }
            return isDone;
        }
    }
}
