/*
 * Maps custom-field create, read, update and delete onto the base class helpers for the
 * customfields resource. It returns their tasks directly instead of awaiting them, so any
 * exception surfaces when the caller awaits. Create and Update share the same post helper.
 */
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SytaBex.ClientAPI.Repositories
{
    public class CustomFieldsRepository: RepositoryBase<CustomField>, IGet<CustomField>, IGetList<CustomField>, ICreate<CustomField>, IUpdate<CustomField>, IDelete<CustomField>
    {
        public CustomFieldsRepository(IWebService webService) : base(webService, "customfields")
        {
        }

        public Task<CustomField> Get(int id)
        {
            return GetAsync(id);
        }

        public Task<IEnumerable<CustomField>> Get()
        {
            return GetAsync();
        }

        public Task<CustomField> Create(CustomField model)
        {
            return PostAsync<CustomField>(model);
        }

        public Task<CustomField> Update(CustomField model)
        {
            return PostAsync<CustomField>(model);
        }

        public Task Delete(int id)
        {
            return DeleteAsync(id);
        }

        public Task<CustomField> UpdateDefault(int id, string value)
        {
            // Posts the raw string as the body to the field's default sub-path and returns the
            // custom field that the service sends back.
            return WebService.Post<CustomField, string>($"{BaseResourcePath}/{id}/default", value);
        }
    }
}
