/*
 * Generic base that builds request paths from a fixed resource root and gives typed subclasses
 * protected get, delete and post helpers over IWebService. Item paths are the root plus "/id" or
 * "/subPath". The list get and single get use the root alone, or an empty path when the root is
 * null. Every helper is virtual, so a subclass can change how a request is made.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SytaBex.ClientAPI.Interfaces;
using SytaBex.ClientAPI.Services;
using SytaBex.Models;

namespace SytaBex.ClientAPI.Repositories
{
    /// <summary>
    /// Base repository class
    /// </summary>
    /// <typeparam name="T">Any model</typeparam>
    public abstract class RepositoryBase<T> : RepositoryBase
    {
        protected readonly string BaseResourcePath;

        public RepositoryBase(IWebService webService, string resourcePath)
            : base(webService)
        {
            BaseResourcePath = resourcePath;
        }

        /// <summary>
        /// Only id 0 is rejected, with a bare ArgumentException; a negative id such as -3 is sent
        /// as "{root}/-3".
        /// </summary>
        protected virtual async Task<T> GetAsync(int id, CompressionOptions compression = CompressionOptions.None)
        {
            if (id == 0)
            {
                throw new System.ArgumentException();
            }

            return await WebService.Get<T>($"{BaseResourcePath}/{id}", compression);
        }

        protected virtual async Task<IEnumerable<T>> GetAsync(CompressionOptions compression = CompressionOptions.None)
        {
            return await WebService.Get<IEnumerable<T>>(BaseResourcePath ?? "", compression);
        }

        protected virtual async Task<T> GetSingleAsync(CompressionOptions compression = CompressionOptions.None)
        {
            return await WebService.Get<T>(BaseResourcePath ?? "", compression);
        }

        protected virtual async Task DeleteAsync(int id)
        {
            await WebService.Delete($"{BaseResourcePath}/{id}");
        }

        protected virtual async Task DeleteAsync<TBody>(int id, TBody body)
        {
            await WebService.Delete<TBody>($"{BaseResourcePath}/{id}", body);
        }

        /// <summary>
        /// With the default empty subPath the path ends in a slash, e.g. "tags/"; TeamsRepository
        /// passes the id here for updates.
        /// </summary>
        protected virtual async Task PostAsync(T model, string subPath = "", CompressionOptions compression = CompressionOptions.None)
        {
            await WebService.Post($"{BaseResourcePath}/{subPath}", model, compression);
        }

        /// <summary>
        /// The response is deserialised as TResult, which subclasses choose: the saved model for
        /// stages and tags, an int for target schedules.
        /// </summary>
        protected virtual async Task<TResult> PostAsync<TResult>(T model, string subPath = "", CompressionOptions compression = CompressionOptions.None)
        {
            return await WebService.Post<TResult, T>($"{BaseResourcePath}/{subPath}", model, compression);
        }
    }
}
