/*
 * Command result carrying only a text message, usable wherever an IDynamicCommandResultDto is
 * expected.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class CommandStatusResponseDto : IDynamicCommandResultDto
    {
        public string Message { get; set; }
    }
}
