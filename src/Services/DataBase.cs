/*
 * Abstract store that saves values under a string id and loads them back through a promise.
 */
using Newtonsoft.Json;
using RSG;
using CardCreator.Models;

namespace CardCreator.Services
{
    public abstract class DataBase
    {
        public abstract void Save<T>(string id, T value);
        public abstract IPromise<T> Load<T>(string id, T defaultValue = default);
    }
}
