using System.IO;

namespace KingdomsClient
{
	public class ClientRealmQuests : SharedRealmQuests
	{
		// when the rewards are being offered, track the qest being offered
		private ActiveQuestObjectivesSet m_questOffering;

		public ClientRealmQuests(ClientRealmState realmState)
			: base(realmState)
		{
		}

		public void OnCelebrationPanelDismissed()
		{
			// If nothing is being offered, dismissing the panel issues no order.
			if(null != m_questOffering)
			{
				ClientRealmState.IssueQuestRewardsCollectedOrder(m_questOffering.Name);
				m_questOffering = null;
			}
		}

		public override void Initialise(TextReader reader)
		{
			base.Initialise(reader);

			if(null != m_activeRealmQuests)
			{
				foreach (ActiveQuestObjectivesSet objs in m_activeRealmQuests)
				{
					// Only the quest that the label marks as being offered is cleared, so that the
					// offer is not shown again after a reload.
					if(ClientRealmState.ActiveRewardsQuestNameLabel == objs.Name
					&& objs.RewardsPending)
					{
						// rewards are being offered, they must have been collected later
						objs.RewardsPending = false;
					}
				}
			}
		}

		public ulong StateValue
		{
			get
			{
				if(null == m_activeRealmQuests)
					return 0ul;

				const ulong numShift = 48;
				const ulong objsShift = 32;
				const ulong reqsShift = 16;

				// Quest count goes in bits 48-63, the summed objective values in 32-47, pending
				// rewards in 16-31 and requirements in 0-15. The fields are combined with OR, so a
				// sum of 2^16 or more spills into the field above.
				ulong value = (ulong)m_activeRealmQuests.Count << (int)numShift;

				ulong objsValue = 0ul;
				ulong reqsValue = 0ul;
				ulong rewardPendingValue = 0ul;

				foreach(ActiveQuestObjectivesSet set in m_activeRealmQuests)
				{
					ulong completeCount, progressCount, targetCount;
					set.GetStateValues(out completeCount, out progressCount, out targetCount);
					objsValue += completeCount;
					reqsValue += progressCount;
					rewardPendingValue += targetCount;
				}

				value |= (objsValue << (int)objsShift);
				value |= (rewardPendingValue << (int)reqsShift);
				value |= reqsValue;

				return value;

				// if quest counts reach 2^16 this will stop working
			}
		}

		public void FrameStepUpdate()
		{
		}

		public bool TryShowQuestReports()
		{
			// presenting rewards must wait for request approval if in quest mode,
			// as they relate to the instructions' objective panels.
			if(null == m_activeRealmQuests || !ClientRealmState.CameraControllable)
				return false;

			GamePanelManager gpmanager = ClientRealmState.UIManager.GamePanelManager;
			foreach(ActiveQuestObjectivesSet objs in m_activeRealmQuests)
			{
				if(objs.Complete && objs.RewardsPending
				&& gpmanager.TryShowTutorialAdvisor(
				       AdvisorPanelMode.Quest, objs.Name,
				       /*blocking state*/false, objs.Rewards))
				{
					// The quest is remembered so that dismissing the celebration panel can report
					// its rewards as collected. Only one quest is shown per call.
					m_questOffering = objs;
					objs.RewardsPending = false;
					return true;
				}
			}
			return false;
		}

		// private members ------------------------------

		private ClientRealmState ClientRealmState
		{
			get	{ return (ClientRealmState)m_realmState; }
		}
	}
}
