/*
 * Sends a soldier after a nature asset. The constructor aims the destination at the asset's patch
 * and slot. Execute runs the base steps and takes the worker out of the army count. It then
 * follows the asset and throws spears until the asset dies or is removed, or the danger drops
 * below Patrolling. Finally it walks home and adds the worker back to the army count. The asset's
 * Removed event clears the reference, which ends both the following and the attack loop.
 */
using System;
using System.Collections;
using Reus.IO;
using Microsoft.Xna.Framework;
using Reus.Model.Mines;
using Reus.Settings;

namespace Reus.Model.Civilizations.Tasks
{
	[System.Runtime.InteropServices.Guid("B4E8B588-3A71-4DE9-975C-D35BA593989E")]
	public class AttackDangerTask : MilitaryTask
	{
		private NatureAsset natureAsset;
		public NatureAsset NatureAsset
		{
			get
			{
				return this.natureAsset;
			}
			set
			{
				// Moves the Removed subscription to the new asset, so that only the current target
				// can null this property when it is removed.
				if (this.natureAsset != value)
				{
					if (this.natureAsset != null)
					{
						this.natureAsset.Removed -= this.OnAssetRemoved;
					}
					this.natureAsset = value;
					if (this.natureAsset != null)
					{
						this.natureAsset.Removed += this.OnAssetRemoved;
					}
				}
			}
		}
		public AttackDangerTask()
		{ }
		public AttackDangerTask(NatureAsset asset)
			: base(asset.Planet)
		{
			this.NatureAsset = asset;
			// Gives the horizontal coordinate scaled over the ring; for example, patch 4 with slot
			// X 0.5 on 20 patches gives 4.5 / 20 = 0.225.
			var horIndex = (this.NatureAsset.Patch.Index + this.NatureAsset.Slot.Position.X) / this.Planet.PlanetPatchCount;
			this.Destination = new Vector2(horIndex, 0);
		}

		public override string IdleAnimationName
		{
			get { return "Soldier_Idle"; }
		}

		public override string WalkAnimationName
		{
			get { return "Soldier_Walk"; }
		}
		
		private void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
		{
			this.NatureAsset = null;
		}

		public override IEnumerator Execute()
		{
			yield return base.Execute();
			this.Worker.Civilization.Army -= 1f;
			// Following stops once the asset is gone or off its patch, the worker is within one
			// patch width of its goal, or the danger has fallen below Patrolling.
			Func<bool> stopCriterium = () =>
			{
				return (
					this.NatureAsset == null ||
					this.NatureAsset.Patch == null ||
					this.Planet.Distance(this.Worker.Position, this.Worker.GoalPosition) < 1f / this.Planet.PlanetPatchCount ||
					this.Worker.Civilization.DangerState < CivilizationDangerStates.Patrolling
				);
			};
			if (!stopCriterium())
			{
				// The target is recomputed on each call, so the soldier tracks the asset if its
				// patch or slot changes.
				yield return new Follow(this.Worker, () =>
				{
					return new Vector2(
						(this.NatureAsset.Patch.Index + this.NatureAsset.Slot.Position.X) / this.Planet.PlanetPatchCount,
						this.NatureAsset.Slot.Position.Y);
				}, stopCriterium);
			}
			// The conditions are re-checked every frame, because the asset can die or be removed
			// while spears are being thrown.
			while (this.NatureAsset != null && this.NatureAsset.Patch != null && this.NatureAsset.Health > 0f && this.Progress != TaskProgress.Finished && this.Worker.Civilization.DangerState >= CivilizationDangerStates.Patrolling)
			{
				this.TryThrowSpear();
				yield return null;
			}
			yield return this.ReturnHome();
			this.Worker.Civilization.Army += 1f;
		}

		protected override float ChooseTarget(SpearInfo spear)
		{
			spear.TargetAsset = this.NatureAsset;
			return this.NatureAsset.ObstaclePosition.X;
		}

		protected override void SpearLaunch(SpearInfo spear)
		{
			base.SpearLaunch(spear);
			if(spear.TargetAsset != null && spear.TargetAsset.Patch != null)
			{
				// Besides the base launch, the lieutenant throws at the centre of the target's
				// patch at height 0.
				this.Lieutenant.Spears.ThrowSpearAt(new Vector2(spear.TargetAsset.Patch.RelativeCenterIndex, 0), null);
			}
		}

		public override Group CreateGroup(MilitaryGuy leader)
		{
			return new Battalion(leader);
		}
		public override void CleanUp()
		{
			base.CleanUp();
			this.NatureAsset = null;
		}
		public override TokenDictionary Serialize()
		{
			var token = base.Serialize();
			// The asset is stored as a shared object reference, and Deserialize reads it back
			// through the property so that the Removed subscription is restored.
			token.Add("NatureAsset", (ISharedSerializableObject)this.NatureAsset);
			return token;
		}
		public override void Deserialize(Token token)
		{
			base.Deserialize(token);
			this.NatureAsset = token.GetValue<NatureAsset>("NatureAsset", null);
		}
	}
}
