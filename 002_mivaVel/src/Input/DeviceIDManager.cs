using System;
using System.Collections.Generic;
using System.Linq;

namespace mivaVel.Input
{
    /// <summary>
    /// This is the only public class of this file
    /// This class keeps track of device ids
    /// This class implements singleton pattern, therefore, 
    /// <example>
    /// int id = DeviceIDManager.Instance.AssignID();
    /// </example>
    /// It is also thread-safe
    /// It also supports associating an arbitrary object with a device id
    /// You can use AssignID, DoesIDExist, DeleteID
    /// </summary>
    public sealed class DeviceIDManager
    {
        /// <summary>
        /// Singleton instance
        /// </summary>
        private static volatile DeviceIDManager m_Instance;
        /// <summary>
        /// Sync object
        /// </summary>
        private static object m_SyncRoot = new Object();
        /// <summary>
        /// Contains the key-value mapping
        /// </summary>
        private Dictionary<int, int> m_IDKeyMapper;
        /// <summary>
        /// List of already assigned ids
        /// </summary>
        private List<int> m_IDList;

        /// <summary>
        /// This is the constructor of this class, it is made private 
        /// because of implementing singleton pattern
        /// </summary>
        private DeviceIDManager()
        {
            m_IDKeyMapper = new Dictionary<int,int>();
            m_IDList = new List<int>();
        }

        /// <summary>
        /// This is acessor to Singleton instance
        /// </summary>
        public static DeviceIDManager Instance 
        { 
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the volatile field keeps other threads from seeing a half-built
                // instance.
                if (m_Instance == null)
                {
                    lock (m_SyncRoot)
                    {
                        if (m_Instance == null)
                            m_Instance = new DeviceIDManager();
                    }
                }

                return m_Instance;
            } 
        }

        #region ID management methods
        /// <summary>
        /// This method assigns a new unique id
        /// </summary>
        /// <returns>new id</returns>
        public int AssignID()
        {
            // Every method locks this same object. The lock is reentrant, so AssignID(int) and
            // FindNextID can take it again while it is already held.
            lock (this)
            {
                // Returns the lowest id not in use, so deleted ids are handed out again. With 0, 1
                // and 2 assigned and 1 deleted, the next id is 1.
                int id = FindNextID();

                if (!m_IDList.Contains(id))
                {
                    m_IDList.Add(id);
                    return id;
                }
                else
                {
                    throw new InvalidOperationException("ID list already contains ID");
                }
            }
        }

        /// <summary>
        /// This method assigns a new unique id
        /// </summary>
        /// <param name="key">key determines which type of id it is (like mouse)</param>
        /// <returns>new id</returns>
        public int AssignID(int key)
        {
            lock (this)
            {
                int id = AssignID();

                // Each key maps to at most one id, so asking again for a key that is already
                // mapped throws.
                if (!m_IDKeyMapper.Keys.Contains(id) && !m_IDKeyMapper.Values.Contains(key))
                {
                    m_IDKeyMapper.Add(id, key);
                    return id;
                }
                else
                {
                    m_IDList.Remove(id);
                    throw new InvalidOperationException("Mapper already contains ID");
                }
            }

        }

        /// <summary>
        /// This method checks weather this key already exists
        /// </summary>
        /// <param name="key"></param>
        public bool DoesIDExist(int key)
        {
            lock (this)
            {
                // Looks up by key, not by id, and only counts a mapping whose id is still in the
                // assigned list.
                foreach (KeyValuePair<int, int> p in m_IDKeyMapper)
                {
                    if (key == p.Value && m_IDList.Contains(p.Key))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// This method gets the id
        /// </summary>
        /// <param name="key"></param>
        public int GetID(int key)
        {
            lock (this)
            {
                if (m_IDKeyMapper.Values.Contains(key))
                {
                    foreach (KeyValuePair<int, int> p in m_IDKeyMapper)
                    {
                        // Compare the values and make sure it is in list
                        if (key == p.Value && m_IDList.Contains(p.Key))
                        {
                            // Return that id
                            return p.Key;
                        }
                    }
                }
                
                // Thrown when no assigned id is mapped to the key.
                throw new InvalidOperationException("Can not find ID");
            }
        }

        /// <summary>
        /// This method deletes the id
        /// </summary>
        /// <param name="ID"></param>
        /// <returns>DeleteSuccess</returns>
        public bool DeleteID(int ID)
        {
            lock (this)
            {
                // Ids that were never assigned or are already deleted return false and change
                // nothing.
                if (m_IDList.Contains(ID))
                {
                    // delete them from both mapper and list
                    if (m_IDKeyMapper.Keys.Contains(ID))
                    {
                        m_IDKeyMapper.Remove(ID);
                    }
                    m_IDList.Remove(ID);
                    return true;
                }
    
                return false;
            }
        }

        /// <summary>
        /// This method finds the next free id and assigns them to the next unique ID
        /// </summary>
        /// <returns></returns>
        private int FindNextID()
        {
            lock (this)
            {
                int tempId;

                // Scans upward from 0, searching the whole assigned list at each step.
                for (tempId = 0; tempId < Int32.MaxValue; tempId++)
                {
                    if (!m_IDList.Contains(tempId))
                    {
                        return tempId;
                    }
                }

                throw new InvalidOperationException("There is no free ID");
            }
        }
        #endregion
    }
}
