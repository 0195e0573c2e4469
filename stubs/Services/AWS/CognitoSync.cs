// Stand-in for Amazon Cognito Sync (Amazon.CognitoSync): datasets with a local copy and a service copy per identity, both kept in aws.json.
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;
using ServiceStandIns;

namespace Amazon.CognitoSync
{
    public class AmazonCognitoSyncConfig
    {
        public RegionEndpoint RegionEndpoint { get; set; }
    }

    public class AmazonCognitoSyncException : Amazon.Runtime.AmazonServiceException
    {
        public AmazonCognitoSyncException(string message) : base(message)
        {
        }
    }
}

namespace Amazon.CognitoSync.SyncManager
{
    public delegate bool SyncConflictDelegate(Dataset dataset, List<SyncConflict> conflicts);

    public class Record
    {
        public string Key { get; private set; }
        public string Value { get; private set; }
        public long SyncCount { get; private set; }
        public bool IsModified { get; private set; }

        public Record(string key, string value, long syncCount, bool isModified)
        {
            Key = key;
            Value = value;
            SyncCount = syncCount;
            IsModified = isModified;
        }
    }

    public class SyncConflict
    {
        public string Key { get; private set; }
        public Record RemoteRecord { get; private set; }
        public Record LocalRecord { get; private set; }

        public SyncConflict(Record remoteRecord, Record localRecord)
        {
            Key = remoteRecord.Key;
            RemoteRecord = remoteRecord;
            LocalRecord = localRecord;
        }

        public Record ResolveWithRemoteRecord()
        {
            return new Record(Key, RemoteRecord.Value, RemoteRecord.SyncCount, false);
        }
    }

    public class SyncSuccessEventArgs : EventArgs
    {
        public List<Record> UpdatedRecords { get; private set; }

        public SyncSuccessEventArgs(List<Record> updatedRecords)
        {
            UpdatedRecords = updatedRecords;
        }
    }

    public class SyncFailureEventArgs : EventArgs
    {
        public Exception Exception { get; private set; }

        public SyncFailureEventArgs(Exception exception)
        {
            Exception = exception;
        }
    }

    public class CognitoSyncManager : IDisposable
    {
        private readonly CognitoAWSCredentials _credentials;

        /// <summary>
        /// The config, and with it the region, is ignored; every identity's datasets come from
        /// aws.json.
        /// </summary>
        public CognitoSyncManager(CognitoAWSCredentials credentials, AmazonCognitoSyncConfig config)
        {
            _credentials = credentials;
        }

        public Dataset OpenOrCreateDataset(string datasetName)
        {
            return new Dataset(datasetName, _credentials);
        }

        public void Dispose()
        {
        }
    }

    public class Dataset : IDisposable
    {
        private readonly CognitoAWSCredentials _credentials;

        public string Name { get; private set; }

        public event EventHandler<SyncSuccessEventArgs> OnSyncSuccess;
        public event EventHandler<SyncFailureEventArgs> OnSyncFailure;
        public SyncConflictDelegate OnSyncConflict;

        internal Dataset(string name, CognitoAWSCredentials credentials)
        {
            Name = name;
            _credentials = credentials;
        }

        public string Get(string key)
        {
            string identity = _credentials.IdentityKey;
            AwsState s = AwsState.Load();
            CognitoRecordState record;
            return s.Records(s.local, identity, Name).TryGetValue(key, out record) ? record.value : null;
        }

        public void Put(string key, string value)
        {
            string identity = _credentials.IdentityKey;
            AwsState.Update(s =>
            {
                Dictionary<string, CognitoRecordState> records = s.Records(s.local, identity, Name);
                CognitoRecordState record;
                if (!records.TryGetValue(key, out record)) records[key] = record = new CognitoRecordState();
                if (record.value != value || record.syncCount == 0)
                {
                    record.value = value;
                    record.dirty = true;
                }
                return true;
            });
        }

        public void Resolve(List<Record> remoteRecords)
        {
            string identity = _credentials.IdentityKey;
            AwsState.Update(s =>
            {
                Dictionary<string, CognitoRecordState> records = s.Records(s.local, identity, Name);
                foreach (Record r in remoteRecords)
                {
                    records[r.Key] = new CognitoRecordState { value = r.Value, syncCount = r.SyncCount, dirty = r.IsModified };
                }
                return true;
            });
        }

        /// <summary>
        /// Syncs at once through the callback runner; the real method waits for network
        /// connectivity before it synchronizes.
        /// </summary>
        public void SynchronizeOnConnectivity()
        {
            Synchronize();
        }

        public void Synchronize()
        {
            ServiceCallbackRunner.Post(RunSynchronize);
        }

        private void RunSynchronize()
        {
            string identity = _credentials.IdentityKey;
            string failure = null;
            List<SyncConflict> conflicts = AwsState.Update(s =>
            {
                if (s.serviceDown)
                {
                    failure = s.failureMessage;
                    return null;
                }
                Dictionary<string, CognitoRecordState> local = s.Records(s.local, identity, Name);
                Dictionary<string, CognitoRecordState> remote = s.Records(s.remote, identity, Name);
                return local.Where(l => l.Value.dirty && remote.ContainsKey(l.Key) && remote[l.Key].syncCount > l.Value.syncCount && remote[l.Key].value != l.Value.value)
                    .Select(l => new SyncConflict(new Record(l.Key, remote[l.Key].value, remote[l.Key].syncCount, false), new Record(l.Key, l.Value.value, l.Value.syncCount, true)))
                    .ToList();
            });
            if (failure != null)
            {
                RaiseFailure(new Amazon.CognitoSync.AmazonCognitoSyncException(failure));
                return;
            }
            if (conflicts.Count > 0)
            {
                if (OnSyncConflict == null || !OnSyncConflict(this, conflicts))
                {
                    RaiseFailure(new Amazon.CognitoSync.AmazonCognitoSyncException("Sync conflicts were not resolved for dataset " + Name));
                    return;
                }
            }
            List<Record> updated = AwsState.Update(s =>
            {
                Dictionary<string, CognitoRecordState> local = s.Records(s.local, identity, Name);
                Dictionary<string, CognitoRecordState> remote = s.Records(s.remote, identity, Name);
                List<Record> changes = new List<Record>();
                foreach (KeyValuePair<string, CognitoRecordState> l in local.Where(l => l.Value.dirty).ToList())
                {
                    CognitoRecordState r;
                    long count = (remote.TryGetValue(l.Key, out r) ? Math.Max(r.syncCount, l.Value.syncCount) : l.Value.syncCount) + 1;
                    remote[l.Key] = new CognitoRecordState { value = l.Value.value, syncCount = count };
                    l.Value.syncCount = count;
                    l.Value.dirty = false;
                }
                foreach (KeyValuePair<string, CognitoRecordState> r in remote)
                {
                    CognitoRecordState l;
                    if (!local.TryGetValue(r.Key, out l) || (!l.dirty && l.syncCount < r.Value.syncCount))
                    {
                        local[r.Key] = new CognitoRecordState { value = r.Value.value, syncCount = r.Value.syncCount };
                        changes.Add(new Record(r.Key, r.Value.value, r.Value.syncCount, false));
                    }
                }
                return changes;
            });
            EventHandler<SyncSuccessEventArgs> success = OnSyncSuccess;
            if (success != null) success(this, new SyncSuccessEventArgs(updated));
        }

        private void RaiseFailure(Exception exception)
        {
            EventHandler<SyncFailureEventArgs> handler = OnSyncFailure;
            if (handler != null) handler(this, new SyncFailureEventArgs(exception));
        }

        /// <summary>
        /// Only this identity's local copy is removed and the service copy in remote stays, whereas
        /// in the real SDK the deletion is also sent to the service on the next synchronize.
        /// </summary>
        public void Delete()
        {
            string identity = _credentials.IdentityKey;
            AwsState.Update(s =>
            {
                Dictionary<string, Dictionary<string, CognitoRecordState>> sets;
                return s.local.TryGetValue(identity, out sets) && sets.Remove(Name);
            });
        }

        public void Dispose()
        {
        }
    }
}
