/*
 * Pairs a status operation with an optional task result, which stays null when omitted.
 */
using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Logic;

public class OperationTaskResult(Status.Operation operation, TaskResult? taskResult = null)
{
    public Status.Operation Operation = operation;

    public TaskResult? TaskResult = taskResult;
}
