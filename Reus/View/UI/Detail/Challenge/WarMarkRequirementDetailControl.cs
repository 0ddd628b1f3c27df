/*
 * Displays a civilization challenge's war mark requirement as text and tooltip, each showing the
 * required count and the current count. Initialize subscribes to the civilization's war mark
 * collection and Dispose unsubscribes, so the two calls must be paired. Any change to the
 * collection invalidates the cached text so it is rebuilt with the new count.
 */
using System.Collections.Specialized;
using System.Linq;
using System.Text;

using Microsoft.Xna.Framework.Content;

using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.Localization;

namespace Reus.View.UI.Detail.Challenge
{
	internal class WarMarkRequirementDetailControl : CachedChallengeInfoProxy
	{
		private readonly CivChallenge challenge;
		private readonly Civilization civ;
		private readonly WarMarkRequirement requirement;
		private readonly ICivChallengeRequirementHandle handle;

		private ContentManager contentManager;

		/// <summary>
		/// The civilization is captured once from the challenge, so both the event subscription and
		/// the counts refer to that same civilization.
		/// </summary>
		public WarMarkRequirementDetailControl(CivChallenge challenge, WarMarkRequirement requirement, ICivChallengeRequirementHandle handle)
			: base(handle)
		{
			this.challenge = challenge;
			this.civ = challenge.Civilization;
			this.requirement = requirement;
			this.handle = handle;
		}
      
      public override void Initialize()
      {
      	civ.WarMarks.CollectionChanged += OnWarMarksChanged;
      }
      
      private void OnWarMarksChanged(object sender, NotifyCollectionChangedEventArgs e)
      {
      	// Every kind of collection change (add, remove or reset) marks the text stale, whatever
      	// the event arguments say.
      	Invalidate();
      }
      
      protected override string BuildTooltip()
      {
      	return L.Get(LK.UI_PROJECT_REQ_WARMARK_TALLY, requirement.WarMarksRequired, civ.WarMarks.Count);
      }

      protected override string BuildText()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat(L.Get(LK.UI_PROJECT_REQ_WARMARK,
				requirement.WarMarksRequired,
				civ.WarMarks.Count));
			           
			return sb.ToString();
		}
		
		public override void Dispose()
		{
			civ.WarMarks.CollectionChanged -= OnWarMarksChanged;
		}
	}
}
