/*
 * Turns a progress status and an optional overall progress number into status bar text. Text picks
 * a localized resource string for the status and, when GlobalProgress is above zero, wraps it in
 * the tooltip template together with that number.
 */
using MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.Shared.Logic.Status;

public class ActionStatus
{
	public ProgressEnum Status
	{
		get; set;
	}
	public ulong GlobalProgress
	{
		get; set;
	}

	public bool IsShowStats
	{
		get
		{
			return Status == ProgressEnum.ShowStats;
		}
	}

	/// <summary>
	/// Statuses without a case here, such as ShowStats, leave text null. With a nonzero
	/// GlobalProgress that null text is still passed to the template, so the result then carries
	/// only the number.
	/// </summary>
	public string Text
	{
		get
		{
			string text = null;
			switch (Status)
			{
				case ProgressEnum.CreateImage:
					text = Resources.Properties.Resources.StatusBarControl_CreateImage;
					break;

				case ProgressEnum.ValidateImage:
					text = Resources.Properties.Resources.StatusBarControl_ValidateImage;
					break;

				case ProgressEnum.RestoreImage:
					text = Resources.Properties.Resources.StatusBarControl_RestoreImage;
					break;

				case ProgressEnum.CreateBackup:
					text = Resources.Properties.Resources.StatusBarControl_CreateBackup;
					break;

				case ProgressEnum.ValidateBackup:
					text = Resources.Properties.Resources.StatusBarControl_ValidateBackup;
					break;

				case ProgressEnum.RestoreBackup:
					text = Resources.Properties.Resources.StatusBarControl_RestoreBackup;
					break;

				case ProgressEnum.Clone:
					text = Resources.Properties.Resources.StatusBarControl_Clone;
					break;

				case ProgressEnum.ImportBackup:
					text = Resources.Properties.Resources.StatusBarControl_ImportBackup;
					break;

				case ProgressEnum.DeleteBackup:
					text = Resources.Properties.Resources.StatusBarControl_DeleteBackup;
					break;

				case ProgressEnum.DeleteReport:
					text = Resources.Properties.Resources.StatusBarControl_DeleteReport;
					break;
			}

			if (GlobalProgress > 0)
			{
				return string.Format(Resources.Properties.Resources.TaskbarIcon_Tooltip_Template, text, GlobalProgress);
			}

			return text;
		}
	}

	public ActionStatus(ProgressEnum status = ProgressEnum.ShowStats)
	{
		Status = status;
	}

	/// <summary>
	/// The int progress is cast to ulong and stored as GlobalProgress; a progress of zero makes
	/// Text return the bare status string.
	/// </summary>
	public ActionStatus(ProgressEnum status, int progress)
	{
		Status = status;
		this.GlobalProgress = (ulong)progress;
	}
}
