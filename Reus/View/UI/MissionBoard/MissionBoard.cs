/*
 * Builds the on-screen view of a mission board model and keeps it in step with that model. When it
 * loads, the MissionBoard control creates a vertical panel, adds one Objective control for each
 * model objective, and then follows the model's CollectionChanged events. Each Objective control
 * shows a checkbox header that toggles its expansion, with Task rows and hint buttons beneath it.
 * Clicking an action hint sends that hint's action through the UserActionPump shared from the
 * board. Child controls are built in OnLoad rather than in the constructors, so Model must already
 * be set by then.
 */
namespace Reus.View.UI.MissionBoard
{
    using System;
    using System.Collections.Specialized;
    using System.Linq;
    using QuaviBex.Extensions;
    using QuaviBex.UI;
    using QuaviBex.UI.Controls;

    using Reus.Actions;
    using Reus.Model.MissionBoard;

    public class MissionBoard : UIControl, Reus.View.Common.IRepresentation<Reus.Model.MissionBoard.MissionBoard>
    {
        private readonly UserActionPump actionPump;
        private StackPanel objectivePanel;

        public Reus.Model.MissionBoard.MissionBoard Model { get; private set; }

        
        //--Initialization
        public MissionBoard(Reus.Model.MissionBoard.MissionBoard missionBoard, UserActionPump actionPump)
        {
            this.actionPump = actionPump;
            this.Model = missionBoard;
            this.Style = "MissionBoard";
        }
        
        protected override void OnLoad()
        {
            base.OnLoad();

            this.objectivePanel = new StackPanel
            {
                Style       = "ObjectivePanel",
                Orientation = Orientation.Vertical
            };
            this.Children.Add(this.objectivePanel);

            // Existing objectives are added in model order before the subscription, and
            // AddObjective inserts at the model index, so panel position matches model position:
            // for a model [A, B], A goes to 0 and then B goes to 1.
            this.Model.Foreach(this.AddObjective);
            this.Model.CollectionChanged += this.OnCollectionChanged;
        }

        
        //--Events
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // New items are inserted before old ones are removed. On a replace at index i, the new
            // control goes in at i and pushes the old one to i+1. RemoveObjective then finds the
            // old control by reference, not by position.
            if (e.NewItems != null)
                e.NewItems.OfType<Reus.Model.MissionBoard.Objective>().Foreach(this.AddObjective);

            if (e.OldItems != null)
                e.OldItems.OfType<Reus.Model.MissionBoard.Objective>().Foreach(this.RemoveObjective);
        }

        
        //--Internal
        private void AddObjective(Reus.Model.MissionBoard.Objective objective)
        {
            // Reads the index after the change, so the model must already contain the objective
            // for the panel slot to mirror the model slot.
            int index = this.Model.IndexOf(objective);
            var control = new Objective(objective, this.actionPump);
            this.objectivePanel.VisualChildren.Insert(index, control);
        }

        private void RemoveObjective(Reus.Model.MissionBoard.Objective objective)
        {
            // Matches on the model reference, so earlier insertions in the same event do not
            // affect the lookup. First throws if no control represents the objective.
            var expectedChild = this.objectivePanel.VisualChildren.OfType<Objective>().First(c => ReferenceEquals(c.Model, objective));
            this.objectivePanel.VisualChildren.Remove(expectedChild);
        }
    }

    class Objective : StackPanel, Reus.View.Common.IRepresentation<Reus.Model.MissionBoard.Objective>
    {
        private readonly UserActionPump actionPump;

        /// <summary>
        /// Defaults to true, so each objective starts expanded unless something else sets it.
        /// </summary>
        public static readonly QuaviBex.Game.GamePropertyMetadata<bool> IsExpandedPropertyMeta = QuaviBex.Game.GamePropertyDatabase.CreateProperty("IsExpanded", category: "Appearance", defaultValue: true);
        private CheckBox headerControl;
        private UIControl expandControl;
        private UIControl completedControl;
        private RichTextBlock headerText;
        private StackPanel expansionPanel;


        /// <summary>
        /// Assigning this raises the property's Changed event, which OnExpanded handles to update
        /// the checkbox and the panel visibility.
        /// </summary>
        public bool IsExpanded
        {
            get { return this.GetValue(IsExpandedPropertyMeta); }
            set { this.SetValue(IsExpandedPropertyMeta, value); }
        }

        public Reus.Model.MissionBoard.Objective Model { get; private set; }


        //--Initialize
        public Objective(Reus.Model.MissionBoard.Objective objective, UserActionPump actionPump)
        {
            this.actionPump = actionPump;
            this.Model = objective;
            this.Style = "Objective";
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // check box
            this.headerControl = new CheckBox
            {
                IsChecked = this.IsExpanded,
                Content = new ControlHolder
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment   = VerticalAlignment.Stretch
                },
                Style = "Objective.Header"
            };

            // header contents
            var contentPanel = this.headerControl.Content;
            this.expandControl = new UIControl { Style = "Objective.Expand" };
            this.completedControl = new UIControl { Style = "Objective.Check", IsVisible = this.Model.IsCompleted };
            this.headerText = new RichTextBlock(this.Model.Description)
            {
                Style       = "Objective.Text",
                IsEnabled   = !this.Model.IsCompleted
            };

            contentPanel.Children.Add(this.expandControl);
            contentPanel.Children.Add(this.completedControl);
            contentPanel.Children.Add(this.headerText);
            // Ticking the header sets IsExpanded. The Changed handler subscribed below then pushes
            // the value back into IsChecked and into the expansion panel's visibility.
            this.headerControl.Properties.Get(CheckBox.IsCheckedPropertyMeta).Changed += (s, e) => this.IsExpanded = e.CoercedValue;
            this.VisualChildren.Add(this.headerControl);

            // expansion panel
            this.expansionPanel = new StackPanel { IsVisible = this.IsExpanded, HorizontalAlignment = HorizontalAlignment.Stretch };
            // Tasks are added before hints, and later hints are appended at the end, so hints
            // always follow the tasks. Only the hints collection is observed for additions.
            this.Model.Tasks.Foreach(task => this.expansionPanel.VisualChildren.Add(new Task(task)));
            this.Model.Hints.Foreach(hint => this.expansionPanel.VisualChildren.Add(this.CreateHintControl(hint)));
            this.Model.Hints.CollectionChanged += this.OnHintsChanged;
            this.VisualChildren.Add(this.expansionPanel);

            // events
            this.Model.Completed += this.OnObjectiveCompleted;
            // Subscribed after headerControl and expansionPanel exist, because OnExpanded writes
            // to both.
            this.Properties.Get(IsExpandedPropertyMeta).Changed     += this.OnExpanded;
            // The tooltip is built from the model's completion state at load time.
            // OnObjectiveCompleted recomputes it once completion happens.
            this.headerControl.ToolTip = this.GetTooltipText();
        }


        //--Events
        private void OnHintsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add notifications are supported. Any other action, such as Remove or Reset,
            // throws before any controls change.
            if (e.Action != NotifyCollectionChangedAction.Add)
                throw new Exception("Can only add new hints.");

            if (e.NewItems != null)
                foreach (var newHint in e.NewItems.Cast<Reus.Model.MissionBoard.Hint>())
                    this.expansionPanel.VisualChildren.Add(this.CreateHintControl(newHint));
        }

        private UIControl CreateHintControl(Reus.Model.MissionBoard.Hint hint)
        {
            var control = new Button
            {
                Content     = new RichTextBlock(hint.Description),
                Style       = "Objective.Hint"
            };

            // Only an ActionHint gets a click handler, which pumps its single action. Other hints
            // render as buttons that do nothing when clicked.
            var actionHint = hint as ActionHint;
            if (actionHint != null)
                control.Click += (s, e) => this.actionPump.PumpSingle(actionHint.Action);

            return control;
        }

        private void OnExpanded(object sender, QuaviBex.Game.GamePropertyEventArgs<bool> e)
        {
            // Keeps the checkbox in sync when IsExpanded changes from code rather than from a
            // click, as it does in OnObjectiveCompleted.
            this.headerControl.IsChecked    = e.CoercedValue;
            this.expansionPanel.IsVisible   = e.CoercedValue;
        }

        private void OnObjectiveCompleted(object sender, EventArgs e)
        {
            // Collapses the objective, shows the check mark and disables both the text and the
            // header, so a completed objective cannot be re-expanded by clicking.
            this.completedControl.IsVisible = true;
            this.headerText.IsEnabled       = false;
            this.IsExpanded                 = false;
            this.headerControl.IsEnabled    = false;
            this.ToolTip                    = this.GetTooltipText();
        }

        /// <summary>
        /// Both strings contain a literal backslash followed by n, not a newline character, and are
        /// returned exactly as written.
        /// </summary>
        private string GetTooltipText()
        {
            if (this.Model.IsCompleted)
                return "[Bold:Objective Progress]\\nDone!";

            return string.Format("[Bold:Objective Description]\\n{0}", this.Model.Tooltip);
        }
        
        /// <summary>
        /// Reports its visual parent's visual state, so the header contents take on the same state
        /// as the control holding them.
        /// </summary>
        private class ControlHolder : UIControl
        {
            public override string VisualState
            {
                get { return this.VisualParent.VisualState; }
            }
        }
    }

    class Task : StackPanel, Reus.View.Common.IRepresentation<Reus.Model.MissionBoard.Task>
    {
        private RichTextBlock text;
        private RichTextBlock hyphen;

        public Reus.Model.MissionBoard.Task Model { get; private set; }


        //--Initialization
        public Task(Reus.Model.MissionBoard.Task task)
        {
            this.Model = task;
            this.Orientation = Orientation.Horizontal;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            // Both the hyphen and the description use TristateRichTextBlock, so both switch to the
            // Completed state together.
            this.VisualChildren.Add(new TristateRichTextBlock{ Text = "-", Style = "Task" });
            this.VisualChildren.Add(this.text = new TristateRichTextBlock
            {
                Text    = this.Model.Description,
                Style   = "Task"
            });

            // The enabled state is set only once, at load. Of the task's changes, only description
            // changes are followed afterwards.
            this.IsEnabled = !this.Model.IsCompleted;
            this.Model.DescriptionChanged += this.OnDescriptionChanged;
        }

        
        //--Events
        private void OnDescriptionChanged(object sender, EventArgs e)
        {
            this.text.Text = this.Model.Description;
        }

        
        //--Internal
        class TristateRichTextBlock : RichTextBlock
        {
            /// <summary>
            /// Starts with no text; the Text property is assigned right after construction in
            /// OnLoad.
            /// </summary>
            public TristateRichTextBlock()
                : base((string)null)
            {
            }

            public override string VisualState
            {
                get
                {
                    // The cast assumes the block's visual parent is a Task, which holds because
                    // the blocks are only added to a Task's children. When the task is completed
                    // the state is Completed; otherwise the base state is used.
                    var task = (Task)this.VisualParent;

                    if (task.Model.IsCompleted)
                        return "Completed";

                    return base.VisualState;
                }
            }
        }
    }
}
