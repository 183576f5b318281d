/*
 * Keeps an on-device file with the highest and lowest score seen for each leaderboard and a flag
 * marking boards whose scores still need sending. UpdateStatus folds each send result into the
 * record, and SendPendingLeaderboards resends both extremes through Leaderboard.Instance. As with
 * the achievement store, Load sets the save path that Save needs, and the file carries a device
 * hash and checksum that Load verifies.
 */
namespace GameNetworking {
    
    
    using System;
    using System.IO;
    using System.Collections.Generic;
    using UnityEngine;
    
    
    public class StorageLeaderboard {
        
        private string savefile;
        
        private List<StoredLeaderboard> leaderboards = new List<StoredLeaderboard>();
        
        public StorageLeaderboard() {
        }
        
        /// <summary>
        /// Widens min and max to include score and recomputes pending, saving only when a field
        /// changed.
        /// </summary>
        public void UpdateStatus(string leaderboardId, long score, bool sentStatus) {
            StoredLeaderboard leaderboard = this.GetLeaderboard(leaderboardId);
            StoredLeaderboard before = leaderboard.Clone();
            leaderboard.maxScore = (score > leaderboard.maxScore) ? score : leaderboard.maxScore;
            leaderboard.minScore = (score < leaderboard.minScore) ? score : leaderboard.minScore;
            // A failed send marks the board pending; a successful one clears it only if it was not
            // pending or score equals both extremes. From a new record, a sent 500 gives max 500,
            // min 500, not pending; an unsent 300 gives min 300, pending; a later sent 400 leaves
            // it pending because 400 is above the min.
            leaderboard.pending = !sentStatus || (before.pending && (score < leaderboard.maxScore || score > leaderboard.minScore));
            if (leaderboard != before) {
                this.Save();
            }
            Debug.Log("Updated leaderboard" 
                                + leaderboard.id 
                                + ", max score saved: " 
                                + leaderboard.maxScore 
                                + ", min score saved: " 
                                + leaderboard.minScore 
                                + ".   Changed: " + (leaderboard != before));
        }
        
        /// <summary>
        /// For each pending board, clears the flag and sends the max and then the min score, so
        /// each board costs two SendScore calls; the cleared flags are not saved here.
        /// </summary>
        public void SendPendingLeaderboards() {
            StoredLeaderboard[] pendingLeaderboards = this.GetPendingLeaderboards();
            foreach (StoredLeaderboard leaderboard in pendingLeaderboards) {
                leaderboard.pending = false;
                Leaderboard.Instance.SendScore(leaderboard.id, leaderboard.maxScore);
                Leaderboard.Instance.SendScore(leaderboard.id, leaderboard.minScore);
            }
        }
        
        private StoredLeaderboard[] GetPendingLeaderboards() {
            List<StoredLeaderboard> list = new List<StoredLeaderboard>();
            foreach (StoredLeaderboard leaderboard in this.leaderboards) {
                if (leaderboard.IsPending()) {
                    list.Add(leaderboard);
                }
            }
            return list.ToArray();
        }
        
        /// <summary>
        /// Like the achievement store's reset, but any exception from deleting the file is
        /// swallowed.
        /// </summary>
        public void Reset() {
            this.savefile = string.Empty;
            this.leaderboards = new List<StoredLeaderboard>();
            try {
                File.Delete(this.GetSaveFilePath());
            }
            catch (Exception) {
            }
        }
        
        /// <summary>
        /// An unknown id gets a new record with max at long.MinValue, min at long.MaxValue and
        /// pending set, so the first score becomes both extremes.
        /// </summary>
        public StoredLeaderboard GetLeaderboard(string id) {
            foreach (StoredLeaderboard leaderboard in leaderboards) {
                if (leaderboard.id == id) {
                    return leaderboard;
                }
            }
            StoredLeaderboard item = new StoredLeaderboard();
            item.id = id;
            leaderboards.Add(item);
            return item;
        }
        
        /// <summary>
        /// Layout: int32 device hash, checksum string, then per board its id, int64 max, int64 min
        /// and bool pending.
        /// </summary>
        public void Save() {
            if (this.leaderboards.Count > 0 
                        && !string.IsNullOrEmpty(this.savefile)) {
                MemoryStream memoryStream = new MemoryStream();
                BinaryWriter binaryWriter = new BinaryWriter(memoryStream);
                binaryWriter.Write(this.GetUniqueHash());
                binaryWriter.Write(CommonApp.Md5Sum(this.GetSum(this.leaderboards).ToString()));
                foreach (StoredLeaderboard leaderboard in this.leaderboards) {
                    binaryWriter.Write(leaderboard.id);
                    binaryWriter.Write(leaderboard.maxScore);
                    binaryWriter.Write(leaderboard.minScore);
                    binaryWriter.Write(leaderboard.pending);
                }
                File.WriteAllBytes(this.savefile, memoryStream.ToArray());
            }
        }
        
        /// <summary>
        /// Runs only while the list is empty; records from another device hash, or cut short before
        /// the pending flag, are dropped.
        /// </summary>
        public void Load() {
            if (this.leaderboards.Count == 0) {
                List<StoredLeaderboard> list = new List<StoredLeaderboard>();
                this.savefile = this.GetSaveFilePath();
                string storedSum = string.Empty;
                if (File.Exists(this.savefile)) {
                    BinaryReader binaryReader = new BinaryReader(new MemoryStream(File.ReadAllBytes(this.savefile)));
                    int storedHash = binaryReader.ReadInt32();
                    storedSum = binaryReader.ReadString();
                    if (storedHash == this.GetUniqueHash()) {
                        while (!this.FinishedReading(binaryReader)) {
                            StoredLeaderboard storedLeaderboard = new StoredLeaderboard();
                            bool complete = false;
                            storedLeaderboard.id = binaryReader.ReadString();
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.maxScore = binaryReader.ReadInt64();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.minScore = binaryReader.ReadInt64();
                            }
                            if (!this.FinishedReading(binaryReader)) {
                                storedLeaderboard.pending = binaryReader.ReadBoolean();
                                complete = true;
                            }
                            if (complete) {
                                list.Add(storedLeaderboard);
                            }
                        }
                    }
                }
                // On a checksum mismatch the list is left as it was, which is empty given the
                // guard above.
                if (storedSum.Equals(CommonApp.Md5Sum(this.GetSum(list).ToString()))) {
                    this.leaderboards = list;
                }
            }
        }
        
        private bool FinishedReading(BinaryReader r) {
            return r.BaseStream.Position >= r.BaseStream.Length;
        }
        
        private int GetUniqueHash() {
            return SystemInfo.deviceUniqueIdentifier.GetHashCode();
        }
        
        private string GetDefaultFileName() {
            return "data05798" + GameNetwork.Instance.GetDefaultUserId().GetHashCode();
        }
        
        private string GetSaveFilePath() {
            return Application.persistentDataPath + "/" + this.GetDefaultFileName();
        }
        
        /// <summary>
        /// Subtracts each max and adds each min, doubling the running sum after a board with an odd
        /// max: boards (max 500, min 300) then (max 7, min 7) give -200, then -200 doubled to -400.
        /// Long arithmetic wraps on overflow in the default unchecked context.
        /// </summary>
        private long GetSum(List<StoredLeaderboard> leads) {
            long sum = 0;
            for (int i = 0; i < leads.Count; i++) {
                sum = sum - leads[i].maxScore;
                sum = sum + leads[i].minScore;
                sum = sum * (leads[i].maxScore % 2 == 0 ? 1 : 2);
            }
            return sum;
        }
        
        public class StoredLeaderboard {
            
            public string id = string.Empty;
            
            public long maxScore = long.MinValue;
            
            public long minScore = long.MaxValue;
            
            public bool pending = true;
            
            public StoredLeaderboard() {
            }
            
            public bool IsPending() {
                return this.pending;
            }
            
            /// <summary>
            /// Gives UpdateStatus a before copy to compare against after the update.
            /// </summary>
            public StoredLeaderboard Clone() {
                StoredLeaderboard storedLeaderboard = new StoredLeaderboard();
                storedLeaderboard.id = this.id;
                storedLeaderboard.maxScore = this.maxScore;
                storedLeaderboard.minScore = this.minScore;
                storedLeaderboard.pending = this.pending;
                return storedLeaderboard;
            }
            
            /// <summary>
            /// Compares all four fields; neither operand may be null.
            /// </summary>
            public static bool operator ==(StoredLeaderboard a, StoredLeaderboard b) {
                return a.id == b.id
                            && a.maxScore == b.maxScore
                            && a.minScore == b.minScore
                            && a.pending == b.pending;
            }
            
            public static bool operator !=(StoredLeaderboard a, StoredLeaderboard b) {
                return a.id != b.id
                            || a.maxScore != b.maxScore
                            || a.minScore != b.minScore
                            || a.pending != b.pending;
            }
        }
    }
}
