/*
 * Gives CommonServiceLocator factories for the upload message box and its view model. The
 * constructor builds the three host services once, and the closures share them.
 * ServiceLocatorImplBase routes each request to DoGetInstance, which looks up the type and runs
 * its factory, so every request gives a new object. The login service knows only the given user
 * name, and the course service holds an empty course.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Calvinia.Contracts.Class.Login;
using Client.Infrastructure.ServiceInterface;
using Client.Infrastructure.ViewModel;
using CommonServiceLocator;
using Model.WebApi;

namespace Client.CloudDiskControl.Example
{
    /// <summary>
    /// 宿主的服务定位器：交给本库三个宿主服务与本库的类
    /// </summary>
    public class HostServiceLocator : ServiceLocatorImplBase
    {
        private readonly Dictionary<Type, Func<object>> _factories = new Dictionary<Type, Func<object>>();

        public HostServiceLocator(string userName)
        {
            ILoginBusinessService loginService = new LoginBusinessService { CurrentUser = new Login { UserName = userName } };
            ICourseCenterBusinessService courseService = new CourseCenterBusinessService { CurrentCourse = new CourseViewModel() };
            IAttachmentWebApiService attachmentService = new AttachmentWebApiService();
            _factories[typeof(ClientFileUploadMessageBox)] = () => new ClientFileUploadMessageBox();
            // Each view model this locator makes gets the same three service instances.
            _factories[typeof(ClientFileUploadMessageBoxViewModel)] = () => new ClientFileUploadMessageBoxViewModel(courseService, attachmentService, loginService);
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // A type that is not registered throws KeyNotFoundException here, and
            // ServiceLocatorImplBase wraps it in ActivationException; the key is ignored.
            return _factories[serviceType]();
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return new[] { DoGetInstance(serviceType, null) };
        }

        private class LoginBusinessService : ILoginBusinessService
        {
            public Login CurrentUser { get; set; }
        }

        private class CourseCenterBusinessService : ICourseCenterBusinessService
        {
            public CourseViewModel CurrentCourse { get; set; }
        }

        /// <summary>
        /// 附件 Web API：给出该 Id 的附件记录
        /// </summary>
        private class AttachmentWebApiService : IAttachmentWebApiService
        {
            public Task<FileModel> GetAttachmentFileById(string id)
            {
                // Returns at once, with only Id set.
                return Task.FromResult(new FileModel { Id = id });
            }
        }
    }
}
