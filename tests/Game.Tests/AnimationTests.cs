/*
 * Drives one AnimationManager through repeated Update-then-Apply steps and checks the values that
 * land on animated properties. The cases cover easing, key frames, end and loop behaviours, speed
 * and pause, replace and cross-fade transitions, reversal, coercion and skeleton pass events. Each
 * test starts animations on a property, advances time with Step and asserts the values that
 * follow. Some types and fields are reached by reflection through ModelFixture. The last two tests
 * check how Coroutine and CoroutineCollection resume a nested routine and wait on a Future.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Coroutines;
using QuaviBex.Game;
using QuaviBex.SkeletalAnimation;
using QuaviBex.SkeletalAnimation.Events;
using Xunit;

namespace Game.Tests
{
    public class AnimationTests
    {
        /// <summary>
        /// xUnit builds a new test-class instance for each test, so every test starts with its own
        /// manager and no running animations.
        /// </summary>
        private readonly AnimationManager manager = new AnimationManager();

        /// <summary>
        /// Runs Update with the elapsed seconds and then Apply. Successive calls add up, so
        /// Step(0.5) followed by Step(1) puts an animation 1.5 s in. The total game time is passed
        /// as zero.
        /// </summary>
        private void Step(double seconds)
        {
            manager.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(seconds)));
            manager.Apply();
        }

        [Fact]
        public void EasedAnimationFollowsItsCurveOverTime()
        {
            var property = new AnimationProperty<float>(0f);
            manager.StartAnimation(new SingleFromToAnimation(0, 10, 2, new QuadraticEase(EasingMode.EaseInOut)), property);

            // Quadratic ease-in-out over 2 s. At 0.5 s the normalized time is 0.25, eased to
            // 2·0.25² = 0.125, which gives 1.25. At 1.5 s it is 0.75, eased to 1 − 2·0.25² =
            // 0.875, which gives 8.75.
            Step(0.5);
            Assert.Equal(1.25f, property.Value, 4);
            Step(1);
            Assert.Equal(8.75f, property.Value, 4);
        }

        [Fact]
        public void KeyFrameAnimationInterpolatesBetweenFramesAndHoldsOutsideThem()
        {
            // Freeze keeps the last frame after the end. The expected numbers below bear out
            // reading each key frame as (time in seconds, value).
            var animation = new SingleKeyFrameAnimation { EndBehavior = EndBehavior.Freeze };
            animation.KeyFrames.Add(new KeyFrame<float>(1, 0));
            animation.KeyFrames.Add(new KeyFrame<float>(3, 8));
            var property = new AnimationProperty<float>(5f);
            manager.StartAnimation(animation, property);

            // At 0.5 s, before the first frame at 1 s, the first frame's 0 is shown rather than
            // the base 5. At 1.5 s the value is a quarter of the way from 0 to 8, so 2. At 6.5 s
            // it holds the last frame's 8.
            Step(0.5);
            Assert.Equal(0f, property.Value);
            Step(1);
            Assert.Equal(2f, property.Value, 4);
            Step(5);
            Assert.Equal(8f, property.Value);
        }

        [Fact]
        public void KeyFramesWithoutInterpolationStep()
        {
            var animation = new IntKeyFrameAnimation();
            animation.KeyFrames.Add(new KeyFrame<int>(0, 1));
            animation.KeyFrames.Add(new KeyFrame<int>(1, 2));
            animation.KeyFrames.Add(new KeyFrame<int>(2, 3));
            var property = new AnimationProperty<int>(0);
            manager.StartAnimation(animation, property);

            // At 1.5 s, between the frames at 1 s and 2 s, the int animation shows the earlier
            // frame's 2 and not a blend.
            Step(1.5);
            Assert.Equal(2, property.Value);
        }

        [Fact]
        public void AnimationEndingWithRemoveFinishesAndLeavesItsLastValue()
        {
            var property = new AnimationProperty<float>(0f);
            AnimationController controller = manager.StartAnimation(new SingleFromToAnimation(0, 4, 1), property);
            AnimationInstance finished = null;
            controller.AnimationFinished += (s, e) => finished = e.Instance;

            // Halfway through the 1 s animation nothing has finished. At 1.5 s the event carries
            // the controller's own instance and the manager holds no active animations.
            Step(0.5);
            Assert.Null(finished);
            Step(1);
            Assert.Same(controller.AnimationInstance, finished);
            Assert.Equal(0, manager.ActiveAnimations);
            // One more step after removal: the property is then no longer animated and keeps the
            // final 4.
            Step(0.1);
            Assert.False(property.IsAnimated);
            Assert.Equal(4f, property.Value);
        }

        [Fact]
        public void FrozenAnimationHoldsItsLastValueAndNeverFinishes()
        {
            var property = new AnimationProperty<float>(0f);
            bool finished = false;
            manager.StartAnimation(new SingleFromToAnimation(0, 4, 1, null, EndBehavior.Freeze), property)
                .AnimationFinished += (s, e) => finished = true;

            // Three seconds is well past the 1 s duration. With Freeze the animation stays active,
            // raises no finished event and shows its end value 4.
            Step(3);
            Assert.False(finished);
            Assert.Equal(1, manager.ActiveAnimations);
            Assert.Equal(4f, property.Value);
        }

        [Fact]
        public void StopAnimationDropsTheRunningAnimation()
        {
            var property = new AnimationProperty<float>(0f);
            manager.StartAnimation(new SingleFromToAnimation(0, 4, 1, null, EndBehavior.Freeze), property);
            Step(0.5);

            manager.StopAnimation(property);
            // A step is taken after StopAnimation before the active count is read.
            Step(0.1);
            Assert.Equal(0, manager.ActiveAnimations);
        }

        [Theory]
        [InlineData(LoopBehavior.Cycle, 5.0, 1f)]
        [InlineData(LoopBehavior.Oscillate, 3.5, 0.5f)]
        public void LoopingClipWrapsTimeAndKeepsPlaying(LoopBehavior loop, double seconds, float expected)
        {
            var property = new AnimationProperty<float>(0f);
            // The clip wraps a 2 s animation from 0 to 2. With Cycle at 5 s, 5 mod 2 = 1 gives 1.
            // With Oscillate at 3.5 s the second pass runs backwards, and 1.5 s into it gives 2 −
            // 1.5 = 0.5. Both cases stay active.
            manager.StartAnimation(new AnimationClip<float>(new SingleFromToAnimation(0, 2, 2), loop), property);

            Step(seconds);
            Assert.Equal(expected, property.Value, 4);
            Assert.Equal(1, manager.ActiveAnimations);
        }

        [Fact]
        public void SpeedScalesTimeAndPauseHoldsTheValue()
        {
            var property = new AnimationProperty<float>(0f);
            AnimationController controller = manager.StartAnimation(new SingleFromToAnimation(0, 4, 4), property);
            // Speed 2 turns 0.5 s of game time into 1 s of animation time, a quarter of the 4 s
            // span, so the 0-to-4 value reads 1.
            controller.Speed = 2;

            Step(0.5);
            Assert.Equal(1f, property.Value, 4);
            // While paused, a further step changes neither the controller's 1 s time nor the
            // value.
            controller.Pause();
            Step(1);
            Assert.Equal(TimeSpan.FromSeconds(1), controller.Time);
            Assert.Equal(1f, property.Value, 4);
        }

        [Theory]
        [InlineData(true, 6f)]
        [InlineData(false, 5f)]
        public void ReplacingStartsFromTheSnapshotOrTheBaseValue(bool snapshot, float expected)
        {
            var property = new AnimationProperty<float>(0f);
            // Half a second into the frozen 0-to-4 animation the property reads 2 before the
            // replacement starts.
            manager.StartAnimation(new SingleFromToAnimation(0, 4, 1, null, EndBehavior.Freeze), property);
            Step(0.5);

            // The new animation heads for 10 over 1 s. From the snapshot 2, halfway gives 2 +
            // 0.5·8 = 6. A plain replace starts from the base value 0 and gives 5. Either way only
            // the new animation is left.
            manager.StartAnimation(new SingleTargetAnimation(10, 1), property,
                snapshot ? new SnapshotAndReplace() : new ReplaceTransition());
            Step(0.5);
            Assert.Equal(expected, property.Value, 4);
            Assert.Equal(1, manager.ActiveAnimations);
        }

        [Fact]
        public void CrossFadeBlendsByWeightThenLeavesOnlyTheNewAnimation()
        {
            var property = new AnimationProperty<float>(0f);
            manager.StartAnimation(new SingleFromToAnimation(4, 4, 10), property);
            // Both animations hold a constant value, 4 and 8, and the second fades in over 1 s.
            manager.StartAnimation(new SingleFromToAnimation(8, 8, 10), property, new ReplaceTransition(TimeSpan.FromSeconds(1)));

            // A weight written by Apply is read by the next Update.
            Step(0.5);
            Step(0);
            // Half a second into the fade the weight is 0.5, so 4·0.5 + 8·0.5 = 6.
            Assert.Equal(6f, property.Value, 4);
            // Another 0.7 s takes the fade to 1.2 s, past its end, so only the constant-8
            // animation remains.
            Step(0.6);
            Step(0.1);
            Assert.Equal(8f, property.Value, 4);
            Assert.Equal(1, manager.ActiveAnimations);
        }

        [Fact]
        public void AnimationOfAnotherValueTypeIsRejected()
        {
            // A float animation on an int property is refused when StartAnimation is called.
            Assert.Throws<ArgumentException>(() =>
                manager.StartAnimation(new SingleFromToAnimation(0, 1, 1), new AnimationProperty<int>(0)));
        }

        [Fact]
        public void ReversedAnimationPlaysItsAnimationBackwards()
        {
            // The generic ReverseAnimation type is looked up by name, closed over float and built
            // by ModelFixture around a 2 s animation from 0 to 4.
            var type = typeof(AnimationManager).Assembly.GetType("QuaviBex.Animation.ReverseAnimation`1").MakeGenericType(typeof(float));
            var property = new AnimationProperty<float>(0f);
            manager.StartAnimation((ITimeline)ModelFixture.New(type, new SingleFromToAnimation(0, 4, 2)), property);

            // At 0.5 s the reversed animation shows the inner value at 1.5 s: 4·1.5/2 = 3.
            Step(0.5);
            Assert.Equal(3f, property.Value, 4);
        }

        [Fact]
        public void AnimationValueCoercedWhenAnimationStartsIsTheOneShown()
        {
            // The metadata is built by ModelFixture from 0 and "Test". The Changing handler
            // coerces every proposed value to 0.
            var property = new GameProperty<float>(new GameObject(), (GamePropertyMetadata<float>)ModelFixture.New(typeof(GamePropertyMetadata<float>), 0, "Test"));
            property.Changing += (s, e) => e.CoercedValue = 0f;
            property.AnimationValue = 5f;

            // Switching to animated shows the coerced 0, not the raw AnimationValue 5.
            property.IsAnimated = true;
            Assert.Equal(0f, property.Value);
        }

        [Fact]
        public void OscillatingSkeletonAnimationRaisesItsEndOncePerPass()
        {
            // The skeleton gets an empty array of the non-public nested InternalJoint type. The
            // animation's fields are set directly: 1 s duration, no events, oscillating loop.
            var skeleton = (Skeleton)ModelFixture.New(typeof(Skeleton));
            ModelFixture.Set(skeleton.Joints, "joints", Array.CreateInstance(typeof(SkeletonJoints).GetNestedType("InternalJoint", BindingFlags.NonPublic), 0));
            var pose = new SkeletonPose(skeleton);
            var animation = new SkeletonAnimation();
            ModelFixture.Set(animation, "totalDuration", TimeSpan.FromSeconds(1));
            ModelFixture.Set(animation, "Events", new IEvent[0]);
            ModelFixture.Set(animation, "LoopBehavior", LoopBehavior.Oscillate);
            ModelFixture.Set(animation, "Loop", true);
            int ends = 0;
            pose.EventTriggered += (s, e) => ends++;
            manager.StartAnimation(animation, pose);

            // Ten 0.25 s steps reach 2.5 s, and queued events are raised after each step by
            // TriggerPendingEvents. Passes complete at 1 s and at 2 s, so the count is 2.
            for (int i = 0; i < 10; i++)
            {
                Step(0.25);
                pose.TriggerPendingEvents();
            }
            Assert.Equal(2, ends);
        }

        [Fact]
        public void CoroutineRunsANestedRoutineBeforeContinuing()
        {
            var steps = new List<string>();
            IEnumerator Child()
            {
                steps.Add("child");
                yield return null;
                steps.Add("child done");
            }
            IEnumerator Parent()
            {
                yield return Child();
                steps.Add("parent");
            }
            var coroutine = new Coroutine(Parent());

            // The first tick runs Parent to its yield of Child, then Child up to its yield null,
            // so only "child" is recorded.
            coroutine.Tick();
            Assert.Equal(new[] { "child" }, steps);
            // The second tick finishes Child and continues Parent in the same tick, which
            // completes the coroutine.
            coroutine.Tick();
            Assert.Equal(new[] { "child", "child done", "parent" }, steps);
            Assert.True(coroutine.IsDone);
        }

        [Fact]
        public void CoroutineWaitingOnAFutureCompletesOnceTheResultArrives()
        {
            var future = new Future<int>();
            int seen = 0;
            IEnumerator Wait()
            {
                while (!future.IsFinished)
                    yield return null;
                seen = future.Value;
            }
            var coroutines = new CoroutineCollection();
            ICoroutine coroutine = coroutines.StartCoroutine(Wait());

            // A started coroutine is not counted until the collection's first Tick: 0 before it, 1
            // after.
            Assert.Equal(0, coroutines.Count);
            coroutines.Tick();
            Assert.Equal(1, coroutines.Count);
            // Before OnResult, reading Value throws.
            Assert.Throws<Exception>(() => future.Value);

            // Once the result is in, the next tick lets the loop exit and store 7, and the
            // finished coroutine is dropped from the collection.
            future.OnResult(7);
            coroutines.Tick();
            Assert.Equal(7, seen);
            Assert.True(coroutine.IsDone);
            Assert.Equal(0, coroutines.Count);
        }
    }
}
