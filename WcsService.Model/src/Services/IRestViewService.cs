/*
 * Declares REST view operations that return an overview array, statistics, component details and a
 * components overview. Each takes a request plus a string authId and returns a
 * Request<T>.Response.
 */
using WcsService.Model.DTO;
using WcsService.Model.DTO.Base;
using WcsShare.DTO;
using WcsShare.DTO.Model;

namespace WcsService.Model.Services
{
    public interface IRestViewService
    {
        Request<ViewOverviewDto[]>.Response GetViewOverview(GetViewOverview request, string authId);
        Request<ViewStatisticsDto>.Response GetViewStatistics(GetViewStatistics request, string authId);
        Request<IDynamicViewComponentDetailsDto>.Response GetViewComponentDetails(GetViewComponentDetails request, string authId);
        Request<ViewComponentsOverviewDto>.Response GetViewComponentsOverview(GetViewComponentsOverview request, string authId);
    }
}
