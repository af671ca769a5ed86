// Stands in for the server engine's client-side collection types: table-change handlers, the replication callback and the connection argument.
using System.Collections.Generic;
using SilvervineServerEngine;

namespace Silvervine.Collection
{
    /// <summary>
    /// Called once per changed row of a table: (null, new) when a row comes, (old, new) when it changes (two different
    /// objects, the old one keeps the old values), (old, null) when it goes.
    /// </summary>
    public delegate void OnTableChange<T>(T before, T after) where T : IRow;

    /// <summary>What a client document reports back while applying patches and resyncs.</summary>
    public interface IDatabaseReplicationClientCallback
    {
        /// <summary>A patch did not fit the client's copy (e.g. a change for a table or row it doesn't have).</summary>
        void AssertFail(string message);
    }

    /// <summary>Where and how a Connection connects.</summary>
    public class ConnectionArgument
    {
        /// <summary>"host:port", several separated by '\n': tried in turn.</summary>
        public string ServerEndpoint { get; set; }

        /// <summary>Sent in the handshake; the server refuses another game's name.</summary>
        public string GameName { get; set; }

        /// <summary>Timeout of each connect attempt in ms; one attempt per entry (default one of 5000 ms).</summary>
        public int[] ConnectTimeoutMS { get; set; }

        /// <summary>Sent in the handshake as they are.</summary>
        public Dictionary<string, string> LoginParameters { get; set; }
    }
}
