/*
 * Client-side structure types layered on ClientStructure. Tombs fade the particles of a "Cursed"
 * child each frame by the remaining time of the cell's cursing action. On display creation, tombs
 * also add or remove a "Cursing" effect and queue a camera pan to the cursed target. Workshops
 * show only the siege-engine model that matches the unit in their cell. Vendor and residence bases
 * can only be constructed by subclasses, and vendors report a production bonus of 0 unless a
 * subclass overrides it.
 */
namespace KingdomsClient
{
    public class ClientTavernStructure : ClientTownVendorStructure
    {
        #region Initialisation
        public ClientTavernStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
    }

    public class ClientTombStructure : ClientStructure
    {
        #region Initialisation
        public ClientTombStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
        #region Public Methods

        public override void FrameStepUpdate()
        {
            base.FrameStepUpdate();
            var cursedTransfrom = TransformHelpers.FindIncludingInactive(Model.transform, "Cursed");
            if (cursedTransfrom != null)
            {
                KingdomsRealm.CellAction action = ClientRealmState.GetCellAction(GridCell, KingdomsRealm.CellActionType.Cursing);
                // Alpha follows the cursing action's remaining time, capped at 1: a value of 0.5
                // gives 127, and no action gives 0.
                byte alpha = (byte)(255f * (action != null ? UnityEngine.Mathf.Min(1f, action.TimeRemaining) : 0f));
                var particles = cursedTransfrom.GetComponent<UnityEngine.ParticleSystem>();
                // The live particles are copied out, their alpha is replaced while RGB is kept,
                // and they are written back.
                var particleData = new UnityEngine.ParticleSystem.Particle[particles.particleCount];
                particles.GetParticles(particleData);
                for (int i = 0; i < particleData.Length; i++)
                {
                    UnityEngine.Color32 tint = particleData[i].color;
                    tint.a = alpha;
                    particleData[i].color = tint;
                }

                particles.SetParticles(particleData, particleData.Length);
            }
        }

        public override void CreateDisplay()
        {
            base.CreateDisplay();
            ShowCursingEffect();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Runs only when the display is created, so the effect reflects the cursing state at that
        /// moment.
        /// </summary>
        private void ShowCursingEffect()
        {
            var cursingTransform = TransformHelpers.FindIncludingInactive(Model.transform, "Cursing");
            // The effect is added only if missing, so repeated calls on the same model do not
            // stack duplicates.
            if (GridCell.IsCursing && cursingTransform == null)
            {
                var cursingGo = UnityEngine.Object.Instantiate(ClientRealm.ParticleSettings.TombParticleEffect);
                cursingGo.name = "Cursing";
                cursingGo.transform.parent = Model.transform;
                cursingGo.transform.position = ClientGridCell.Position;
                var currentCursings = ClientRealmState.GetCellActionsInvolving(GridCell, KingdomsRealm.CellActionType.BeingCursed);
                // The camera pans to the tomb, waits 2 seconds, then pans to the target of the
                // first BeingCursed action.
                if (currentCursings.Count > 0)
                {
                    var childCell = currentCursings[0].TargetCell;
                    ClientRealmState.CameraInstructor.AddInstructions(
                        new CameraInstruction() { Type = CameraInstructionType.Pan, Cell = GridCell, Time = 0.5f },
                        new CameraInstruction() { Type = CameraInstructionType.Wait, Time = 2f },
                        new CameraInstruction() { Type = CameraInstructionType.Pan, Cell = childCell, Time = 0.5f });
                }
            }
            else if (!GridCell.IsCursing && cursingTransform != null)
            {
                // The effect is removed once the cell is no longer cursing.
                UnityEngine.Object.Destroy(cursingTransform.gameObject);
            }
        }
        #endregion
    }

    public class ClientTownResidenceStructure : ClientStructure
    {
        #region Initialisation
        /// <summary>
        /// Protected, so only subclasses can create residence structures.
        /// </summary>
        protected ClientTownResidenceStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
    }

    public class ClientTownVendorStructure : ClientStructure
    {
        #region Initialisation
        protected ClientTownVendorStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
        #region Public Properties
        /// <summary>
        /// Base vendors report 0, and so do taverns, which do not override it.
        /// </summary>
        public virtual int ProductionBonus
        {
            get { return 0; }
        }
        #endregion
    }

    public class ClientWoodCutterStructure : ClientStructure
    {
        #region Initialisation
        public ClientWoodCutterStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
    }

    public class ClientWorkshopStructure : ClientStructure
    {
        #region Initialisation
        public ClientWorkshopStructure(ClientRealmState realmState, ClientGridCell cell)
            : base(realmState, cell)
        {
        }
        #endregion
        #region Public Methods
        public override void CreateDisplay()
        {
            base.CreateDisplay();
            // All three siege models are hidden first, and then only the one matching the cell's
            // unit type is shown. Any other unit type, or an empty cell, leaves all three hidden.
            if (Model != null)
            {
                var ballista = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_ballista");
                if (ballista != null)
                {
                    ballista.gameObject.SetActive(false);
                }

                var mangonel = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_mangonel");
                if (mangonel != null)
                {
                    mangonel.gameObject.SetActive(false);
                }

                var trebuchet = TransformHelpers.FindIncludingInactive(Model.transform, "RE_workshop_trebuchet");
                if (trebuchet != null)
                {
                    trebuchet.gameObject.SetActive(false);
                }

                var unit = ClientRealmState.GetUnitInCell(GridCell);
                if (unit != null)
                {
                    switch (unit.Type)
                    {
                        case UnitType.Ballista:
                            if (ballista != null)
                            {
                                ballista.gameObject.SetActive(true);
                            }
                            break;
                        case UnitType.Mangonel:
                            if (mangonel != null)
                            {
                                mangonel.gameObject.SetActive(true);
                            }
                            break;
                        case UnitType.Trebuchet:
                            if (trebuchet != null)
                            {
                                trebuchet.gameObject.SetActive(true);
                            }
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
