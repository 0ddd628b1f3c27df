/*
 * Shows the stored save games in a scrolling list, newest first, and lets the player pick one to
 * load or delete. The constructor hooks the opacity property so the list is rebuilt each time the
 * menu fades in from fully hidden. OnLoad builds the controls once, and each row is a
 * SaveGameButton whose Tag holds its ISaveGameEntry, which the delete and load handlers read back.
 * Selection runs through SelectedSave, whose setter enables or disables the Delete/Load panel, and
 * leaving the menu is reported through ReturnClicked.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Reus.Localization;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using System;
using System.Linq;

namespace Reus.MainMenu
{
    class LoadGameMenu : UIControl
    {
        private readonly ISaveGameDatabase saveGameDatabase;

        private Button backButton;
        private Button deleteButton;
        private Button loadButton;

        private StackPanel loadButtons;

        public event EventHandler<EventArgs> ReturnClicked;
        public event EventHandler<LoadGameEventArgs> LoadGameClicked;

        /// <summary>
        /// The row currently highlighted in the list, or null when nothing is selected.
        /// </summary>
        public SaveGameButton selectedSave;
        public SaveGameButton SelectedSave
        {
            get
            {
                return this.selectedSave;
            }
            set
            {
                this.selectedSave = value;
                // Delete and Load sit in this one panel, so both are usable only while a row is
                // selected.
                this.loadButtons.IsEnabled = this.selectedSave != null;
            }
        }

        private ScrollViewer loadGameBox;
        private StackPanel saveGames;

        public LoadGameMenu(ISaveGameDatabase saveGameDatabase)
        {
            this.saveGameDatabase = saveGameDatabase;

            Style = "Menu";
            Width = 1000;
            Height = 600;
            RenderTransformOrigin = new Vector2(0.5f, 0.5f);

            Properties.Get<float>(UIControl.OpacityPropertyMeta).Changed += (s, e) =>
            {
                // Visibility follows opacity, so the menu stops being visible once it has faded to
                // zero.
                this.IsVisible = e.CoercedValue > 0;
                // If going from hidden to visible, update save entries
                if (e.OldValue == 0 && e.CoercedValue > 0)
                {
                    RefreshSaveGameList();
                }
            };
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            var title = new TextBlock(Localization.L.Get(LK.MainMenuLoadGameDialog));
            title.Font = "Button";
            title.HorizontalAlignment = HorizontalAlignment.Center;
            title.VerticalAlignment = VerticalAlignment.Top;
            title.Margin = new Vector4(0, 0, 0, 0);
            Children.Add(title);

            var buttonrows = new UIControl();
            buttonrows.HorizontalAlignment = HorizontalAlignment.Stretch;
            buttonrows.VerticalAlignment = VerticalAlignment.Bottom;


            // Cancel goes into the full-width bottom row, while Delete and Load sit in a separate
            // panel aligned to the right.
            backButton = new Button();
            backButton.Content = new TextBlock(Localization.L.Get(LK.AppCancel));
            backButton.Style = "SmallButton";
            backButton.Click += (s, e) => ReturnClicked(s, e);
            backButton.PressedEvent = "UI/MainMenu_Return";

            buttonrows.Children.Add(backButton);

            loadButtons = new StackPanel();
            loadButtons.Orientation = Orientation.Horizontal;
            loadButtons.HorizontalAlignment = HorizontalAlignment.Right;
            loadButtons.VerticalAlignment = VerticalAlignment.Bottom;

            deleteButton = new Button();
            deleteButton.Content = new TextBlock(Localization.L.Get(LK.AppDelete));
            deleteButton.Style = "SmallButton";
            deleteButton.Click += OnDeleteButtonClicked;
            loadButtons.VisualChildren.Add(deleteButton);

            loadButton = new Button();
            loadButton.Content = new TextBlock(Localization.L.Get(LK.MainMenuLoadGameLoad));
            loadButton.Style = "SmallButton";
            loadButton.Click += OnLoadGame;
            loadButtons.VisualChildren.Add(loadButton);

            // The panel starts disabled because there is no selection yet, and only the
            // SelectedSave setter turns it back on.
            loadButtons.IsEnabled = false;

            loadGameBox = new ScrollViewer();
            loadGameBox.Style = "LoadBox";
            loadGameBox.ClipContent = true;

            saveGames = new StackPanel();
            saveGames.Orientation = Orientation.Vertical;
            RefreshSaveGameList();
            loadGameBox.Content = saveGames;

            Children.Add(loadGameBox);
            Children.Add(buttonrows);
            Children.Add(loadButtons);
        }

        void RefreshSaveGameList()
        {
            // The list is cleared and rebuilt from the database, so calling this again does not
            // duplicate rows.
            saveGames.VisualChildren.Clear();

            // Populate the load game list
            foreach (var save in saveGameDatabase.OrderByDescending(s => s.Date))
            {
                this.saveGames.VisualChildren.Add(AddSaveGameEntry(save));
            }
        }

        void OnDeleteButtonClicked(object sender, EventArgs e)
        {
            // Only reachable while a row is selected, because the button's panel is disabled
            // otherwise.
            var selected = this.SelectedSave;
            var metadata = (ISaveGameEntry)selected.Tag;

            // If the database refuses the removal, the row and the selection are left as they
            // were.
            if (saveGameDatabase.Remove(metadata))
            {
                selected.Destroy();
                // Clearing the selection through the property also disables Delete and Load again.
                this.SelectedSave = null;
                // Forces the list to measure itself again now that a row has been removed.
                this.saveGames.InvalidateMeasure();
            }
        }

        void OnLoadGame(object sender, EventArgs e)
        {
            if (LoadGameClicked != null)
                LoadGameClicked(this, new LoadGameEventArgs((ISaveGameEntry)SelectedSave.Tag));
        }

        SaveGameButton AddSaveGameEntry(ISaveGameEntry entry)
        {
            var title = entry.Name;

            var content = new UIControl();

            var saveButton = new SaveGameButton();
            saveButton.Content = content;
            saveButton.Selected += OnSaveGameSelected;
            saveButton.DoubleClicked += OnSaveGameDoubleClicked;
            // The entry is kept on the button so that delete and load can recover which save the
            // row stands for.
            saveButton.Tag = entry;
            content.HorizontalAlignment = HorizontalAlignment.Stretch;
            content.VerticalAlignment = VerticalAlignment.Stretch;

            // The save name sits at the top left, 20 units in from the row's edge.
            content.Children.Add(new TextBlock(title) { Style = "LoadGameTitle", Margin = new Vector4(20, 20, 0, 0) });

            var stack = new StackPanel();
            stack.Orientation = Orientation.Vertical;
            stack.HorizontalAlignment = HorizontalAlignment.Right;
            stack.VerticalAlignment = VerticalAlignment.Center;
            stack.MinWidth = 300;
            stack.VisualChildren.Add(new TextBlock(string.Format(Localization.L.Get(LK.MainMenuLoadGameDateDesc, entry.Date.ToShortDateString(), entry.Date.ToShortTimeString()))) { Style = "LoadGameStat" });
            // Hours use the whole TimeSpan, while minutes and seconds are the leftover parts. For
            // example, 26 h 5 min 3 s gives TotalHours 26.08, cast to 26, then 5 and 3.
            stack.VisualChildren.Add(new TextBlock(string.Format(Localization.L.Get(LK.MainMenuLoadGamePlayedTimeDesc, (int)entry.Stats.PlayTime.TotalHours, entry.Stats.PlayTime.Minutes, entry.Stats.PlayTime.Seconds))) { Style = "LoadGameStat" });
            stack.VisualChildren.Add(new TextBlock(string.Format(Localization.L.Get(LK.LoadGameWindowPlanetsConqueredDesc, entry.Stats.NumCities))) { Style = "LoadGameStat" });
            if (entry.Stats.HasTimeLimit)
            {
                // The whole TimeLimit is passed in minutes, so a limit of 1 hour 30
                // minutes is passed as 90.
                string limitText = Localization.L.Get(LK.MainMenuTimeLimitMinutes, (int)entry.Stats.TimeLimit.TotalMinutes);
                // The formatted minutes text is put into the outer time-limit description.
                stack.VisualChildren.Add(new TextBlock(Localization.L.Get(LK.TimeLimitDesc, limitText)) { Style = "LoadGameStat" });
            }
            content.Children.Add(stack);

            return saveButton;
        }

        void OnSaveGameDoubleClicked(object sender, EventArgs e)
        {
            // A double-click on a row loads that save directly, through the same path as the Load
            // button.
            OnLoadGame(sender, EventArgs.Empty);
        }

        void OnSaveGameSelected(object sender, EventArgs eventArgs)
        {
            var selected = (SaveGameButton)sender;

            // Only one row is highlighted at a time: the previous one is cleared before the new
            // one is marked.
            if (this.SelectedSave != null)
            {
                this.SelectedSave.IsSelected = false;
            }

            selected.IsSelected = true;
            // Set through the property so that Delete and Load are enabled.
            this.SelectedSave = selected;
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            // Escape acts like Cancel only while this menu is active, visible and enabled, and
            // held-key repeats are ignored.
            if (this.IsVirtualActive() && this.ActualIsVisible && this.ActualIsEnabled && key == Keys.Escape && !repetition)
            {
                if (ReturnClicked != null)
                    ReturnClicked.Invoke(this, EventArgs.Empty);

                var audio = this.Environment.Services.GetService<AudioManager>();
                // Plays the same return sound that the Cancel button uses as its PressedEvent.
                audio.PlayEventFireAndForget("GNT_Sounds", "UI/MainMenu_Return", 1f);

                // Returning true marks the key as handled, so the base class does not also process
                // it.
                return true;
            }
            return base.OnKeyPressed(key, repetition);
        }
    }

    /// <summary>
    /// Carries the chosen save entry to LoadGameClicked handlers.
    /// </summary>
    class LoadGameEventArgs : EventArgs
    {
        public LoadGameEventArgs(ISaveGameEntry save)
        {
            this.Save = save;
        }

        /// <summary>
        /// The save can only be set in the constructor.
        /// </summary>
        public ISaveGameEntry Save { get; private set; }
    }
}
