/*
 * Builds the path model for a cell from the prefab and yaw angle that PathEvaluator picks. The
 * model goes under the cell's group node, turned by that angle, and is darkened while the cell is
 * being built. When no prefab fits, the model is cleared.
 */
using UnityEngine;

namespace KingdomsClient {

	public class ClientPathStructure : ClientStructure 
	{
		public ClientPathStructure (ClientRealmState realmState, ClientGridCell cell) 
			: base(realmState, cell) 
		{
		}

		public override void CreateDisplay() 
		{
			base.CreateDisplay();

			float angle;
			// The angle comes back through the out parameter and is only used when a prefab is
			// returned.
			GameObject modelPrefab = PathEvaluator.CellPathsPrefab (ClientGridCell, true, out angle);

			if (modelPrefab != null) 
			{
                ChangeModel(Object.Instantiate(modelPrefab));
				Model.transform.parent = ClientGridCell.GroupNode.transform;
				Model.transform.rotation = new Quaternion() { eulerAngles = new Vector3(0.0f, angle, 0.0f) };
				if (GridCell.IsBeingConstructed) {
					SetDarkenedLook(true);
				}
				// The offset of 0.1 up and 0.3 along z is set before PositionModel is called.
				m_modelOffset = new Vector3 (0.0f, 0.1f, 0.3f);
				PositionModel ();
			} 
			else 
			{
                ChangeModel(null);
			}
		}
	}
}
