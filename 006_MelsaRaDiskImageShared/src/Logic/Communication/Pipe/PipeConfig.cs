/*
 * Names the pipe and its machine for pipe clients; "." is the local machine.
 */
namespace MelsaRa.DiskImage.Shared.Logic.Communication.Pipe
{
    internal class PipeConfig
    {
        public static string ServerName = ".";
        public static string PipeName = "oodipepipe";
        public static string ConnectionVersionTag = "oodipe-pipe-v1.0";
    }
}
