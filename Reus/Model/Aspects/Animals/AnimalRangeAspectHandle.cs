/*
 * Keeps an animal aspect's patch range in step with its source asset: CalculateRange asks the
 * asset's GetRange, and while the handle lives, any change reported by the asset's Range object
 * reruns InvalidateRange. Initialize must run before Destroy, which detaches the listener
 * Initialize attached.
 */
using System;
using Reus.Model.Animals;

namespace Reus.Model.Aspects.Animals {
    class AnimalRangeAspectHandle : PatchRangeAspectHandle {

        protected AnimalSourceAsset SourceAsset { get; private set; }

        public AnimalRangeAspectHandle(Aspect aspect, Planet planet) : base(aspect, planet) {
            this.SourceAsset = (AnimalSourceAsset)aspect.Asset;            
        }

        private void OnRangeChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            this.InvalidateRange();
        }

        public override void Initialize() {
            base.Initialize();
            SourceAsset.Range.PropertyChanged += OnRangeChanged;
        }

        public override void Destroy() {
            SourceAsset.Range.PropertyChanged -= OnRangeChanged;
            base.Destroy();
        }

        protected override Patch[] CalculateRange() {
            return SourceAsset.GetRange();
        }
    }
}
