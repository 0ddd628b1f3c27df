/*
 * Lets the player type a save name, pick an existing save to overwrite, or delete one. OnLoad
 * builds the layout, and the constructor hooks opacity. Each time the menu fades in from zero it
 * focuses the name box, discards any pending overwrite dialog and selection, rebuilds the list
 * newest-first and empties the name. Picking an entry copies its name into the box, and editing
 * the box away from that name drops the pick. Saving raises SaveGameClicked at once, or first
 * shows a confirm dialog when the name already exists. The opacity handler and SelectedSave setter
 * use controls made in OnLoad, so loading must come first.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.MainMenu
{
    class SaveGameMenu : UIControl
    {
        /// <summary>
        /// Queried by name through Contains and Remove, and enumerated as ISaveGameEntry items to
        /// fill the list.
        /// </summary>
        readonly ISaveGameDatabase saveGameDatabase;

        Button backButton;
        Button deleteButton;
        Button saveButton;
        StackPanel loadButtons;
        /// <summary>
        /// Holds a dialog only while an overwrite question is open; confirm, cancel and the next
        /// fade-in each destroy it and reset it to null.
        /// </summary>
        ConfirmDialog confirm;


        public event EventHandler<EventArgs> ReturnClicked;
        public event EventHandler<SaveGameEventArgs> SaveGameClicked;

        /// <summary>
        /// Writing this field directly skips the delete-button update that the SelectedSave setter
        /// performs.
        /// </summary>
        public SaveGameButton selectedSave;

        public SaveGameButton SelectedSave
        {
            get
            {
                return selectedSave;
            }
            set
            {
                selectedSave = value;
                // Keeps Delete enabled exactly while an entry is picked, which
                // OnDeleteButtonClicked relies on.
                deleteButton.IsEnabled = selectedSave != null;
            }
        }

        public SaveGameMenu(
                ISaveGameDatabase saveGameDatabase)
        {

            this.saveGameDatabase = saveGameDatabase;

            VerticalAlignment = VerticalAlignment.Center;
            HorizontalAlignment = HorizontalAlignment.Center;
            Width = 1000;
            Height = 600;
            IsFocusScope = true;
            RenderTransformOrigin = new Vector2(0.5f, 0.5f);

            Properties.Get<float>(OpacityPropertyMeta).Changed +=
                (s, e) =>
                {
                    // Visibility follows opacity, so at opacity 0 the menu is hidden.
                    IsVisible = e.CoercedValue > 0;
                    // The reset runs only on the step away from exactly 0, so a fade-in through
                    // 0.1, 0.5 and 1 resets once, on its first step.
                    if (e.OldValue == 0 && e.CoercedValue > 0)
                    {
                        Screen.FocusManager.Focus(saveGameText);
                        // A dialog left open when the menu was last hidden is torn down here, and
                        // the disabled controls are re-enabled.
                        if (confirm != null)
                        {
                            controls.IsEnabled = true;
                            confirm.Destroy();
                            confirm = null;
                            if (selectedSave != null)
                            {
                                selectedSave.IsSelected = false;
                                SelectedSave = null;
                            }
                        }
                        RefreshSaveGameList();
                        saveGameText.Text = string.Empty;
                    }
                };
        }

        UIControl controls;
        ScrollViewer loadGameBox;
        StackPanel saveGames;
        TextBox saveGameText;

        protected override void OnLoad()
        {
            base.OnLoad();

            // Every interactive child sits in this one panel so the whole menu can be disabled
            // while the overwrite dialog is open.
            controls = new UIControl();
            controls.Style = "Menu";
            controls.Width = 1000;
            controls.Height = 600;

            TextBlock title = new TextBlock(L.Get(LK.SaveGameMenu_SaveGame));
            title.Font = "Button";
            title.HorizontalAlignment = HorizontalAlignment.Center;
            title.VerticalAlignment = VerticalAlignment.Top;
            title.Margin = new Vector4(0, 0, 0, 0);
            controls.Children.Add(title);

            saveGameText = new TextBox();
            saveGameText.Font = "Button";
            saveGameText.Margin = new Vector4(4, 40, 4, 4);
            saveGameText.MaxLines = 1;
            // Names are a single line of at most 32 characters.
            saveGameText.MaxLength = 32;
            saveGameText.Height = 45;
            saveGameText.HorizontalAlignment = HorizontalAlignment.Stretch;

            // The focus handler ignores the new value, so any focus change on the box clears the
            // pick.
            saveGameText.Properties.Get<bool>(UIControl.IsFocusedPropertyMeta).Changed += OnSaveGameFocused;
            saveGameText.Properties.Get<string>(TextBox.TextPropertyMeta).Changed += OnTextChanged;

            controls.Children.Add(saveGameText);

            UIControl backArea = new UIControl();
            backArea.HorizontalAlignment = HorizontalAlignment.Stretch;
            backArea.VerticalAlignment = VerticalAlignment.Bottom;

            backButton = new Button();
            backButton.Content = new TextBlock(L.Get(LK.MainMenu_BackButton));
            backButton.Style = "SmallButton";
            backButton.Click += (s, e) => ReturnClicked(s, e);
            backButton.PressedEvent = "UI/MainMenu_Return";
            backArea.Children.Add(backButton);

            loadButtons = new StackPanel();
            loadButtons.Orientation = Orientation.Horizontal;
            loadButtons.HorizontalAlignment = HorizontalAlignment.Right;
            loadButtons.VerticalAlignment = VerticalAlignment.Bottom;

            deleteButton = new Button();
            deleteButton.Content = new TextBlock(L.Get(LK.SaveGameMenu_Delete));
            deleteButton.Style = "SmallButton";
            deleteButton.Click += OnDeleteButtonClicked;
            // Delete starts disabled until an entry is picked.
            deleteButton.IsEnabled = false;
            loadButtons.VisualChildren.Add(deleteButton);

            saveButton = new Button();
            saveButton.Content = new TextBlock(L.Get(LK.SaveGameMenu_Save));
            saveButton.Style = "SmallButton";
            saveButton.Click += OnSaveGame;
            // Save starts disabled until the box holds non-blank text.
            saveButton.IsEnabled = false;
            loadButtons.VisualChildren.Add(saveButton);

            loadGameBox = new ScrollViewer();
            loadGameBox.Style = "SaveBox";
            loadGameBox.ClipContent = true;
            saveGames = new StackPanel();
            saveGames.Orientation = Orientation.Vertical;
            loadGameBox.Content = saveGames;

            controls.Children.Add(loadGameBox);

            controls.Children.Add(backArea);
            controls.Children.Add(loadButtons);

            Children.Add(controls);
        }

        void RefreshSaveGameList()
        {
            // The list is rebuilt from scratch, newest Date first, so a save dated today is listed
            // above one from last week.
            saveGames.VisualChildren.Clear();

            foreach (ISaveGameEntry entry in saveGameDatabase.OrderByDescending(s => s.Date))
            {
                saveGames.VisualChildren.Add(AddSaveGameEntry(entry));
            }
        }

        void OnTextChanged(object sender, GamePropertyEventArgs<string> e)
        {
            // Blank or whitespace-only text such as three spaces keeps Save disabled.
            saveButton.IsEnabled = !string.IsNullOrWhiteSpace(e.CoercedValue);
            // With "Forest" picked, typing "Forest2" no longer matches its name, so the pick is
            // dropped and Delete disables.
            if (SelectedSave != null && ((ISaveGameEntry)SelectedSave.Tag).Name != e.CoercedValue)
            {
                SelectedSave.IsSelected = false;
                SelectedSave = null;
            }
        }

        void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            // Delete is enabled only while a pick exists, so this is non-null when the click
            // arrives.
            UIControl control = SelectedSave;

            ISaveGameEntry entry = (ISaveGameEntry)control.Tag;
            // The row is removed from the list only when the database reports the removal
            // succeeded.
            if (saveGameDatabase.Remove(entry))
            {
                control.Destroy();
                SelectedSave = null;

                // The list is remeasured so the remaining rows close the gap.
                saveGames.InvalidateMeasure();
            }
        }

        void OnSaveGame(object sender, EventArgs e)
        {
            // An existing name asks for confirmation before overwriting.
            if (saveGameDatabase.Contains(saveGameText.Text))
            {
                confirm = new ConfirmDialog(L.Get(LK.SaveGameMenu_Overwrite_N, saveGameText.Text));
                confirm.Canceled += OnSaveCanceled;
                confirm.Confirmed += OnSaveConfirmed;
                // The dialog is added to the parent, outside the controls panel, so it stays
                // enabled while the menu's own controls are disabled.
                Parent.Children.Add(confirm);

                ((UIControl)Parent).InvalidateMeasure();

                // The dialog's opacity is animated with a quadratic ease so it fades in.
                IAnimationService service = Environment.Services.GetService<IAnimationService>();

                controls.IsEnabled = false;
                service.StartAnimation(
                    new SingleTargetAnimation(
                        1.0f,
                        0.2f,
                        new QuadraticEase()),
                    (IAnimatableProperty)confirm.Properties.Get<float>(UIControl.OpacityPropertyMeta),
                    new SnapshotAndReplace());

                // Returns without saving; OnSaveConfirmed finishes the save if the player agrees.
                return;
            }

            OnActuallySaveGame(saveGameText.Text);
        }

        void OnSaveConfirmed(object sender, EventArgs e)
        {
            controls.IsEnabled = true;
            confirm.Destroy();
            confirm = null;
            // Saves under whatever the box holds once the player confirms.
            OnActuallySaveGame(saveGameText.Text);
        }

        void OnSaveCanceled(object sender, EventArgs e)
        {
            controls.IsEnabled = true;
            confirm.Destroy();
            confirm = null;
        }

        /// <summary>
        /// Saving only raises SaveGameClicked with the name, and does nothing when no handler is
        /// attached.
        /// </summary>
        void OnActuallySaveGame(string saveGameName)
        {
            if (SaveGameClicked != null)
            {
                SaveGameClicked(this, new SaveGameEventArgs(saveGameName));
            }
        }

        /// <summary>
        /// Builds one list row; the entry is stored in Tag and read back by cast in the text,
        /// delete and select handlers.
        /// </summary>
        SaveGameButton AddSaveGameEntry(ISaveGameEntry entry)
        {
            SaveGameButton result;

            UIControl content;

            result = new SaveGameButton();
            result.Content = content = new UIControl();
            result.Selected += OnSaveGameSelected;
            result.DoubleClicked += OnSaveGameDoubleClicked;

            result.Tag = entry;

            content.HorizontalAlignment = HorizontalAlignment.Stretch;
            content.VerticalAlignment = VerticalAlignment.Stretch;

            content.Children.Add(new TextBlock(entry.Name) { Style = "LoadGameTitle", Margin = new Vector4(20, 20, 0, 0) });

            StackPanel stats = new StackPanel();
            stats.Orientation = Orientation.Vertical;
            stats.HorizontalAlignment = HorizontalAlignment.Right;
            stats.VerticalAlignment = VerticalAlignment.Center;
            stats.MinWidth = 300;

            stats.VisualChildren.Add(new TextBlock(string.Format(L.Get(LK.SaveGameMenu_DateTime_N_N, entry.Date.ToShortDateString(), entry.Date.ToShortTimeString()))) { Style = "LoadGameStat"});
            // Play time shows whole total hours, so days fold into hours: 1 day 2 h 5 m 7 s gives
            // 26, 5 and 7.
            stats.VisualChildren.Add(new TextBlock(string.Format(L.Get(LK.SaveGameMenu_PlayTime_N_N_N, (int)entry.Stats.PlayTime.TotalHours, entry.Stats.PlayTime.Minutes, entry.Stats.PlayTime.Seconds))) { Style = "LoadGameStat" });
            stats.VisualChildren.Add(new TextBlock(string.Format(L.Get(LK.SaveGameMenu_NumCities_N, entry.Stats.NumCities))) { Style = "LoadGameStat" });

            if (entry.Stats.HasTimeLimit)
            {
                // The time limit is shown in whole total minutes. A limit of 1h 30m
                // displays as 90.
                string duration = L.Get(LK.SaveGameMenu_TimeLimitMinutes, (int)entry.Stats.TimeLimit.TotalMinutes);
                stats.VisualChildren.Add(new TextBlock(L.Get(LK.SaveGameMenu_TimeLimitDuration_N, duration)) { Style = "LoadGameStat" });
            }

            content.Children.Add(stats);

            return result;
        }

        /// <summary>
        /// A double-click saves only when an entry is picked. Picking copies the entry's name into
        /// the box, so this normally leads to the overwrite dialog.
        /// </summary>
        void OnSaveGameDoubleClicked(object sender, EventArgs e)
        {
            if (SelectedSave == null)
            {
                return;
            }

            OnSaveGame(this, e);
        }

        void OnSaveGameFocused(object sender, GamePropertyEventArgs<bool> e)
        {
            if (SelectedSave != null)
            {
                SelectedSave.IsSelected = false;
            }

            SelectedSave = null;
        }

        void OnSaveGameSelected(object sender, EventArgs eventArgs)
        {
            // The sender is the row that raised Selected.
            SaveGameButton button = (SaveGameButton)sender;

            if (SelectedSave != null)
            {
                SelectedSave.IsSelected = false;
            }

            button.IsSelected = true;
            // The pick is stored before the text is set, so OnTextChanged sees a matching name and
            // keeps it.
            SelectedSave = button;

            // Copying the entry's name fills the box, which also enables Save.
            saveGameText.Text = ((ISaveGameEntry)SelectedSave.Tag).Name;
            saveGameText.ClearSelection();
            saveGameText.InvalidateArrange();
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            // Escape works only while the menu is active, visible and enabled, and auto-repeat is
            // ignored.
            if (this.IsVirtualActive() && ActualIsVisible && ActualIsEnabled && key == Keys.Escape && !repetition)
            {
                if (ReturnClicked != null)
                {
                    ReturnClicked(this, EventArgs.Empty);
                }

                AudioManager audioManager = Environment.Services.GetService<AudioManager>();
                // Plays the same return sound the Back button uses, because a key press does not
                // go through that button.
                audioManager.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return");

                // Returning true consumes the key, so the base handler does not see it.
                return true;
            }

            return base.OnKeyPressed(key, repetition);
        }

        /// <summary>
        /// Carries the chosen save name to SaveGameClicked subscribers.
        /// </summary>
        internal class SaveGameEventArgs : EventArgs
        {
            public string Name { get; private set; }

            public SaveGameEventArgs(string name)
            {
                this.Name = name;
            }
        }
    }
}
