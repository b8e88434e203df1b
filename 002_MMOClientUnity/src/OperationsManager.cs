/*
 * Pairs operation answers with their requests. Register must run for a type before
 * RequestOperation accepts it. RequestOperation sends the flattened Request through the peer and
 * queues the handler with its callback. OnOperationResponsed dequeues the oldest waiting pair of
 * that type, fills its Response, runs OnStart and passes the result to the callback.
 */
using System;
using System.Collections.Generic;
using MMO.Common;
using MMO.Common.Operations;

namespace MMO.Client.Unity
{
    /// <summary>
    /// Sends the registered operations through the peer and hands each response to the handler
    /// waiting for it (first sent, first answered, per operation type).
    /// </summary>
    public class OperationsManager
    {
        Peer m_peer;
        Dictionary<EType, Operation> m_operations = new Dictionary<EType, Operation>();
        /// <summary>
        /// There is one queue per type, and an answer carries no request id, so requests of one
        /// type that are in flight together are answered in the order they were sent.
        /// </summary>
        Dictionary<EType, Queue<KeyValuePair<IOperationHandler, Action<IOperationHandler, EOpRet>>>> m_waiting = new Dictionary<EType, Queue<KeyValuePair<IOperationHandler, Action<IOperationHandler, EOpRet>>>>();

        public OperationsManager(Peer peer)
        {
            m_peer = peer;
        }

        public void Register(Operation operation)
        {
            m_operations[operation.Type] = operation;
            // Registering a type again replaces its queue, dropping any handlers still waiting.
            m_waiting[operation.Type] = new Queue<KeyValuePair<IOperationHandler, Action<IOperationHandler, EOpRet>>>();
        }

        public bool RequestOperation(EType eType, IOperationHandler handler, Action<IOperationHandler, EOpRet> callback, bool bReliable)
        {
            // The peer refuses to send while it is not connected.
            if (!m_operations.ContainsKey(eType)
                || !m_peer.OpCustom((byte)eType, ParamTable.ToTable(handler.GetRequest()), bReliable, NetSettings.OperationChannel))
            {
                return false;
            }
            // The handler is queued only after OpCustom accepts the send. A refused send leaves
            // nothing waiting, and its callback is never called.
            m_waiting[eType].Enqueue(new KeyValuePair<IOperationHandler, Action<IOperationHandler, EOpRet>>(handler, callback));
            return true;
        }

        public void OnOperationResponsed(EType eType, Dictionary<byte, object> parameters, ReturnCode returnCode)
        {
            Queue<KeyValuePair<IOperationHandler, Action<IOperationHandler, EOpRet>>> queue;
            if (!m_waiting.TryGetValue(eType, out queue) || queue.Count == 0)
            {
                // An answer with nobody waiting is dropped.
                return;
            }
            var waiting = queue.Dequeue();
            EOpRet ret = EOpRet.LOGIC_FAILED;
            // A non-OK code skips filling and OnStart, so the callback gets LOGIC_FAILED with the
            // Response left as the handler built it.
            if (returnCode == ReturnCode.OK)
            {
                ParamTable.Fill(waiting.Key.GetResponse(), parameters);
                ret = waiting.Key.OnStart();
            }
            if (waiting.Value != null)
            {
                waiting.Value(waiting.Key, ret);
            }
        }
    }
}
