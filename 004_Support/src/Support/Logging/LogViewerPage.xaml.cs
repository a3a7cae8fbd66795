/*
 * Shows the log records stored in a SQLite table, newest first, and lets the user open one
 * record's body or filter the list. The page switches between three views: the list, the body
 * panel and the filter panel. It does this by toggling their visibility and the height of the
 * grid's first row. The first time the page appears, InitializeUI caps the title font size and
 * sets the filter defaults. logFilter keeps the last applied filter, so the controls can be
 * refilled whenever the filter panel reopens.
 */
using ProAppsCore.Logging;
using Syncfusion.Maui.ListView;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System;
using ValnoFen.Resources;

namespace ValnoFen.Logging
{
	public partial class LogViewerPage : ContentPage
	{
		/// <summary>
		/// Set to -1 when a swipe starts and to the swiped row's index when it ends.
		/// </summary>
		int itemIndex;
		/// <summary>
		/// Holds the first Image whose binding context changes, so the delete tap recognizer is
		/// added to its parent only once.
		/// </summary>
		Image deleteImage;
		private bool isFirstTimeAppearing = true;

		private SQLiteConnection dbContext;

		List<string> logTypes;

		LogFilter logFilter = new LogFilter();

		double frameWidth;

		// Should not use default constructor - Only for designer support
		private LogViewerPage()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Upper limit for the title font size, applied in InitializeUI.
		/// </summary>
		int maxTitleLabelFontSize = 34;

		public LogViewerPage(SQLiteConnection dbContext, int maxTitleLabelFontSize)
		{
			InitializeComponent();
			this.dbContext = dbContext; 
			this.maxTitleLabelFontSize = maxTitleLabelFontSize;

			lbTitle.Text = SupportResources.LogViewerPageTitle;
			// The initial list holds every record, unfiltered and sorted newest first.
			lvSessions.ItemsSource = dbContext.Query<LogData>($"select * from {LogData.TableName} ORDER by Date DESC");

			NavigationPage.SetHasNavigationBar(this, false);

			lvSessions.ItemTapped += LvSessions_ItemTapped;
			btnCloseBody.Clicked += BtnCloseBody_Clicked;
		}

		private void BtnCloseBody_Clicked(object sender, EventArgs e)
		{
			lvSessions.IsVisible = true;
			pnBody.IsVisible = false;
			frameTitleBar.IsVisible = true;
			// An Auto height on row 0 puts the layout back in list mode, while the body view sets
			// it to Star.
			mainGrid.RowDefinitions[0].Height = GridLength.Auto;
		}

		private void LvSessions_ItemTapped(object sender, Syncfusion.Maui.ListView.ItemTappedEventArgs e)
		{
			LogData item = e.DataItem as LogData;
			// Tapping a record with an empty body leaves the list in view.
			if (string.IsNullOrEmpty(item.Body))
				return;
			lbMethod.Text = item.Method;
            try
            {
                // Parses the body and re-serializes it indented, so {"a":1} is shown across
                // several lines. A body that is not JSON throws here and is shown as raw text.
                var dObj = JsonConvert.DeserializeObject(item.Body);
                lbBody.Text = JsonConvert.SerializeObject(dObj, Newtonsoft.Json.Formatting.Indented);
            }
            catch (Exception)
            {
                lbBody.Text = item.Body;

            }
            lvSessions.IsVisible = false;
			pnBody.IsVisible = true;
			frameTitleBar.IsVisible = false;
			mainGrid.RowDefinitions[0].Height = GridLength.Star;
		}
		private void InitializeUI()
		{
			// This guard keeps a later appearance, such as returning from another page, from
			// resetting the filter choices.
			if (isFirstTimeAppearing)
			{
				frameWidth = frameTitleBar.Width;
				if (lbTitle.FontSize >= maxTitleLabelFontSize)
				{
					lbTitle.FontSize = maxTitleLabelFontSize;
				}
				lbTitle.HorizontalTextAlignment = TextAlignment.Center;
				lbTitle.HorizontalOptions = LayoutOptions.Center;
				lbTitle.VerticalOptions = LayoutOptions.Center;
				isFirstTimeAppearing = false;

				// Index 0 ("All") matches the default LogType, and "All" adds no LogType condition
				// to the query.
				logTypes = new List<string>(4) { "All", "Error", "Info" };
				pkLogType.ItemsSource = logTypes;
				pkLogType.SelectedIndex = 0;
				logFilter.LogType = "All";
				logFilter.IsReported = true;
				swIsReported.IsToggled = true;
				swFilterDate.IsToggled = false;

			}
		}

		protected override void OnAppearing()
		{
			InitializeUI();
			base.OnAppearing();
		}

		// Tap Gesture Handler for Close
		async void OnTapGestureRecognizerImageTitleTapped(object sender, EventArgs args)
		{
			// PopAsync - for Navigation back
			await Navigation.PopAsync(true);
		}
		protected override bool OnBackButtonPressed()
		{
			// A hidden title bar means the body view is open. Back then closes it and returns true
			// so the press is consumed; otherwise the default back handling runs.
			if (!frameTitleBar.IsVisible)
			{
				BtnCloseBody_Clicked(null,null);
				return true;
			}
			else
				return false;
		}

		private void LvSessions_SwipeEnded(object sender, Syncfusion.Maui.ListView.SwipeEndedEventArgs e)
		{
			this.itemIndex = e.Index;
		}

		private void LvSessions_SwipeStarted(object sender, SwipeStartingEventArgs e)
		{
			//if the swipe direction is from right to left  
			if (e.Direction == SwipeDirection.Left)
			{
				lvSessions.SwipeOffset = 90;
			}

			// Cleared at each swipe start, so an index from an earlier swipe is not kept.
			itemIndex = -1;
		}

		private void DeleteImageBindingContextChanged(object sender, EventArgs e)
		{
			if (deleteImage == null)
			{
				deleteImage = sender as Image;
				(deleteImage.Parent as View).GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(Delete) });
			}
		}

		private void Delete()
		{
			try
			{
				int index = itemIndex;
			}
			catch (Exception)
			{

			}

			// Collapses the swiped row.
			lvSessions.ResetSwipeItem(false);
		}

		private void OnTapGestureRecognizerImageFilterTapped(object sender, EventArgs args)
		{
			// With the panel visible, this tap applies the filter; otherwise it opens the panel.
			if (pnFilter.IsVisible)
			{
				logFilter.LogType = pkLogType.SelectedItem as string;
				logFilter.Date = dpStartDate.Date.Date;
				logFilter.Text = enTextFilter.Text;
				logFilter.IsReported = swIsReported.IsToggled;

				string whereClause = "";
				// "Error" maps to LogType 1 and "Info" to LogType 0. At most one of the two
				// applies, because the first letters differ.
				if (logFilter.LogType.StartsWith("E"))
					whereClause += $"WHERE LogType=1";
				if (logFilter.LogType.StartsWith("I"))
					whereClause += $"WHERE LogType=0";
				if (!logFilter.IsReported)
				{
					if (!string.IsNullOrEmpty(whereClause))
						whereClause += " AND ";
					else
						whereClause = "WHERE ";
					whereClause += "IsReported = 0";
				}
				// With the date filter off, the cutoff is ten years back. This means the Date
				// condition is always present and whereClause is never empty after this step.
				if (swFilterDate.IsToggled)
					logFilter.Date = dpStartDate.Date;
				else
					logFilter.Date = DateTime.Now.AddYears(-10);

				if (!string.IsNullOrEmpty(whereClause))
					whereClause += " AND ";
				else
					whereClause = "WHERE ";
				// For example, "Error" with the text "x" and the reported switch on gives WHERE
				// LogType=1 AND Date >= ? AND (Method LIKE ? OR Message LIKE ? OR Exception LIKE
				// ?), with the args [date, "%x%", "%x%", "%x%"].
				whereClause += "Date >= ?";
				List<object> queryArgs = new List<object> { logFilter.Date };

				if (!string.IsNullOrEmpty(logFilter.Text))
				{
					if (!string.IsNullOrEmpty(whereClause))
						whereClause += " AND ";
					else
						whereClause = "WHERE ";
					whereClause += "(Method LIKE ? OR Message LIKE ? OR Exception LIKE ?)";
					// The same pattern is bound three times, once for each LIKE placeholder, in
					// placeholder order.
					string pattern = $"%{logFilter.Text}%";
					queryArgs.Add(pattern);
					queryArgs.Add(pattern);
					queryArgs.Add(pattern);
				}

				string selectStr = $"select * from {LogData.TableName} {whereClause} ORDER by Date DESC";

				// Mark mode keeps the full list and sets IsMatchingFilter on each record whose ID
				// appears in the filtered result.
				if (swMarkMatch.IsToggled)
				{
					var filteredList = dbContext.Query<LogData>(selectStr, queryArgs.ToArray());
					var originalList = dbContext.Query<LogData>($"select * from {LogData.TableName} ORDER by Date DESC");
					foreach (var filtered in filteredList)
					{
						var original = originalList.Where(a => a.ID == filtered.ID).FirstOrDefault();
						if (original != null)
							original.IsMatchingFilter = true;
					}
					lvSessions.ItemsSource = originalList;
				}
				else
					lvSessions.ItemsSource = dbContext.Query<LogData>(selectStr, queryArgs.ToArray());
				pnFilter.IsVisible = false;
				lvSessions.IsVisible = true;
				pnBody.IsVisible = false;
				mainGrid.RowDefinitions[0].Height = GridLength.Auto;
			}
			else
			{
				pnFilter.IsVisible = true;
				lvSessions.IsVisible = false;
				pnBody.IsVisible = false;
				mainGrid.RowDefinitions[0].Height = GridLength.Auto;
				// Refills the controls from the last applied filter.
				pkLogType.SelectedItem = logFilter.LogType;
				enTextFilter.Text = logFilter.Text;
				swIsReported.IsToggled = logFilter.IsReported;
			}
		}

		private void BtnEmptyLogs_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Removes every row, and any failure is ignored.
				dbContext.Execute($"delete from {LogData.TableName}");
			}
			catch (Exception)
			{

			}
			// Making the panel visible sends the next call down its apply branch, which re-runs
			// the current filter against the now-empty table.
			pnFilter.IsVisible=true;
			OnTapGestureRecognizerImageFilterTapped(sender, e);
		}
	}
}
