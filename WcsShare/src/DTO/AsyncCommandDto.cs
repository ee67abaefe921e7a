/*
 * Tracks a command that runs asynchronously: its id, start time, runtime estimates, state flags
 * and the eventual result, which can be any IDynamicCommandResultDto. Persistence goes through the
 * LoadStoreDictionaryHelper created in the constructor. Unlike the device DTOs, it has no Version
 * and no table name.
 */
using System;
using System.Collections.Generic;
using WcsShare.DTO.Model;

namespace WcsShare.DTO
{
    [Serializable]
    public sealed class AsyncCommandDto : IDynamicCommandResultDto, ILoadStoreDictionary
    {
        [NonSerialized]
        readonly LoadStoreDictionaryHelper mLoadStoreDictionaryHelper;

        public AsyncCommandDto()
        {
            mLoadStoreDictionaryHelper = new LoadStoreDictionaryHelper(this);
        }
        public string CommandId { get; set; }
        public DateTime StartTime { get; set; }
        public long WorstCaseRuntimeMillis { get; set; }
        public long ExpectedRuntimeMillis { get; set; }
        public bool IsFinished { get; set; }
        public bool Successful { get; set; }
        /// <summary>
        /// IsFinished, Successful and IsRunning are set independently by callers; the class itself
        /// does not tie them together.
        /// </summary>
        public bool IsRunning { get; set; }

        public override string ToString()
        {
            return string.Format("AsyncResponse for {0}", CommandId);
        }

        public IDynamicCommandResultDto Result { get; set; }

        public Dictionary<string, object> SaveValuesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveValuesToDictionaryViaReflection();
        }

        public Dictionary<string, AnnotatedType> SaveTypesToDictionary()
        {
            return mLoadStoreDictionaryHelper.SaveTypesToDictionaryViaReflection();
        }

        public void LoadValuesFromDictionary(Dictionary<string, object> dict)
        {
            mLoadStoreDictionaryHelper.LoadFromDictionaryViaReflection(dict);
        }
    }
}
