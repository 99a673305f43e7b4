/*
 * Exposes the current course read-only; the example host gives an empty CourseViewModel.
 */
using Client.Infrastructure.ViewModel;

namespace Client.Infrastructure.ServiceInterface
{
    /// <summary>
    /// 课程中心（由宿主程序提供）
    /// </summary>
    public interface ICourseCenterBusinessService
    {
        CourseViewModel CurrentCourse { get; }
    }
}
