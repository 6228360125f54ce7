/*
 * Base view for one troop: it keeps its owning army and centre point, and turns formation grid
 * offsets into world positions using battle spacing settings.
 */
using UnityEngine;
using KingdomsBattle;

namespace KingdomsClient {
    public abstract class TroopView {
        protected TroopView(ArmyView army) {
            Army = army;
        }

        public ArmyView Army { get; private set; }
        public Vector3 CentrePosition { get; protected set; }
        public abstract UnitType Type {
            get;
        }
        public virtual bool IsAlive {
            get {
                return true;
            }
        }
        public bool Highlight { get; set; }

        /// <summary>
        /// X offset is -slotDX times UnitDistanceX, flipped by the army's ForwardX; Z is slotDY
        /// times UnitDistanceY; height stays 0. With slotDX 2, spacing 1 and ForwardX -1, X becomes
        /// +2.
        /// </summary>
        public Vector3 GetSlotPosition(int slotDX, int slotDY, BattleSimulationGlobalSetup settings) {
            return CentrePosition
                + new Vector3(
                    (float)((Fixed32)(-slotDX * settings.UnitDistanceX) * Army.Model.ForwardX),
                    0,
                    (float)(slotDY * settings.UnitDistanceY));
        }
        public abstract int ID {
            get;
        }
    }
}
