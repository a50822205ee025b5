/*
 * Wraps one OperationEnum value and answers questions about it: grouped checks such as IsBackup,
 * IsRestore and IsValidate combine two specific checks, and ToString gives the localized report
 * phase name. The value is set once in the constructor and has no setter, so every check on an
 * instance gives the same answer.
 */
using MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.Shared.Logic.Status;

using Report = MelsaRa.DiskImage.Resources.Properties.Report;

public class Operation
{
	private OperationEnum _Operation;

	/// <summary>
	/// True for both file and image backups; IsRestore and IsValidate group their two kinds the
	/// same way.
	/// </summary>
	public bool IsBackup
	{
		get
		{
			return this.IsFileBackup || this.IsImageBackup;
		}
	}

	public bool IsFileBackup
	{
		get
		{
			return this._Operation == OperationEnum.FileBackup;
		}
	}

	public bool IsImageBackup
	{
		get
		{
			return this._Operation == OperationEnum.ImageBackup;
		}
	}

	public bool IsRestore
	{
		get
		{
			return this.IsFileRestore || this.IsImageRestore;
		}
	}

	public bool IsFileRestore
	{
		get
		{
			return this._Operation == OperationEnum.FileRestore;
		}
	}

	public bool IsImageRestore
	{
		get
		{
			return this._Operation == OperationEnum.ImageRestore;
		}
	}

	public bool IsCloneDisk
	{
		get
		{
			return this._Operation == OperationEnum.CloneDisk;
		}
	}

	public bool IsValidate
	{
		get
		{
			return this.IsValidateImage || this.IsValidateBackup;
		}
	}

	public bool IsValidateImage
	{
		get
		{
			return this._Operation == OperationEnum.ValidateImage;
		}
	}

	public bool IsValidateBackup
	{
		get
		{
			return this._Operation == OperationEnum.ValidateBackup;
		}
	}

	public bool IsDeleteBackup
	{
		get
		{
			return this._Operation == OperationEnum.DeleteBackup;
		}
	}

	public Operation(OperationEnum operation)
	{
		this._Operation = operation;
	}

	/// <summary>
	/// Each of the eight declared enum members has a case, so the base fallback, which yields the
	/// type name, is reached only for a value cast from an integer outside the enum.
	/// </summary>
	public override string ToString()
	{
		switch (this._Operation)
		{
			case OperationEnum.ImageBackup:
				return Report.Phase_ImageBackup;
			case OperationEnum.ImageRestore:
				return Report.Phase_ImageRestore;
			case OperationEnum.FileBackup:
				return Report.Phase_FileBackup;
			case OperationEnum.FileRestore:
				return Report.Phase_FileRestore;
			case OperationEnum.CloneDisk:
				return Report.Phase_Clone;
			case OperationEnum.ValidateImage:
				return Report.Phase_ImageValidation;
			case OperationEnum.ValidateBackup:
				return Report.Phase_BackupValidation;
			case OperationEnum.DeleteBackup:
				return Report.Phase_DeleteBackup;
			default:
				return base.ToString();
		}
	}

	public enum OperationEnum
	{
		ImageBackup,
		ImageRestore,
		FileBackup,
		FileRestore,
		CloneDisk,
		ValidateImage,
		ValidateBackup,
		DeleteBackup
	}
}
