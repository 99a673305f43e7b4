namespace Client.Infrastructure.ViewModel
{
    /// <summary>
    /// 课程
    /// </summary>
    public class CourseViewModel
    {
    }
}
