/*
 * Wraps any value as an IDynamicCommandResultDto; the value is fixed at construction.
 */
using System;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class DynamicResponseWrapper<T> : IDynamicCommandResultDto
    {
        public DynamicResponseWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; private set; }
    }
}
