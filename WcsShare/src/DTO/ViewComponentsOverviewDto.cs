/*
 * Lists components with status and their current values in two separate arrays.
 */
using System;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class ViewComponentsOverviewDto
    {
        public DecodedComponentWithStatusDto[] ComponentsWithStatus { get; set; }
        public ComponentValuesDto[] ComponentsValues { get; set; }
    }
}
