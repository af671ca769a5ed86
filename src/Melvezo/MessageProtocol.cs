/*
 * Maps message types to integer ids and converts messages to and from packets. A subclass
 * registers each message type with Add, which numbers the types in call order. It then calls
 * Finish, which hashes the registrations into Hash and Id. Two ends agree only when their class
 * name and Hash match, and GetVersionMessage and GetVersionResponseMessage check this. ToPacket
 * writes the type id before the serialized body, and ToMessage reads the two back in the same
 * order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Melvezo
{
	public class MessageProtocol
	{
		public class Entry
		{
			public int Id;
			public Type Type;
			public bool IsRequest;
			public MessageDirection Direction;
            public object Filter;
            public bool IsOverrideFilter;			
		}

		// version

		[Serializable]
		public class Version : MessageBase
		{
			public string Id;
			public int Hash;
		}

		[Serializable]
		public class VersionResponse : MessageBase
		{
			public bool Accepted;
		}

		// member functions

		public int ToId(Type type)
		{
			Entry entry = typeToEntry.GetOrDefault(type);
			return entry != null ? entry.Id : -1;
		}

		public Type ToType(int id)
		{
			Entry entry = IdToEntry.GetOrDefault(id);
			return entry != null ? entry.Type : null;
		}

		public Version GetVersionMessage()
		{
			Version versionMsg = new Version();
			versionMsg.Hash = Hash;
			versionMsg.Id = GetType().Name;
			
			return versionMsg;
		}

		public VersionResponse GetVersionResponseMessage(Version versionMsg)
		{
			VersionResponse versionResMsg = new VersionResponse();
			// Accepted needs both the class name and Hash to match. If a peer's subclass added,
			// removed or reordered types, its ids or names change, which normally gives it a
			// different Hash, so it is rejected.
			versionResMsg.Accepted = versionMsg.Id == GetType().Name && versionMsg.Hash == Hash;

			return versionResMsg;
		}

		public bool Equals(MessageProtocol rhs)
		{
			// Both Ids stay empty until Finish runs, so an unfinished protocol never equals
			// another one.
			if (rhs.Id.IsNullOrEmpty()) return false;
			if (Id.IsNullOrEmpty()) return false;

			return (
                Id == rhs.Id &&
				Hash == rhs.Hash
			);
		}
		
		public Packet ToPacket(MessageCore msg)
		{
			int id = ToId(msg.GetType());
			// ToId gives -1 for a type that was never added. An id of 0 is refused here as well,
			// so null comes back in either case.
			if (id <= 0) return null;

			// write data to packet
			Packet packet = GameSystem.PacketPool.Spawn(128);
			// The id is written first so that ToMessage can read it back and pick the type to
			// deserialize.
			packet.Writer.Write(id);
			GameSystem.MessageSerializer.Serialize(packet.Writer, msg);
			
			return packet;
		}

		public MessageCore ToMessage(Packet packet)
		{
			// read data from packet
			int id = packet.Reader.ReadInt32();

			Type type = ToType(id);
			if (type == null)
			{
				Debug.LogError("MessageProtocol.ToMessage(): InvalidTypeId: " + id);
				return null;
			}

            MessageCore msg = GameSystem.MessageSerializer.Deserialize(packet.Reader, type);
            if (msg == null)
			{
				Debug.LogError("MessageProtocol.ToMessage(): Deserialize failed: " + id + " / " + packet.Length);
                return null;
            }
			
			return msg;
		}
		
		public bool IsOverrideFilter(Type type)
		{
			Entry entry = typeToEntry.GetOrDefault(type);
			return entry != null && entry.IsOverrideFilter;
		}

		// implementation

		protected int Add<T>(MessageDirection dir = MessageDirection.Both, object filter = null)
		{
			return Add(typeof(T), dir, filter);
		}

		/// <summary>
		/// For a type that was already added, or one without [Serializable], this logs an error and
		/// returns -1. Nothing is registered in that case, and nextId does not advance. Otherwise
		/// the new id is the current nextId, which starts at 0 for the first type.
		/// </summary>
		protected int Add(Type type, MessageDirection both, object filter)
		{
			if (typeToEntry.GetOrDefault(type) != null)
			{
				Debug.LogError("MessageProtocol.Add(): Already Added: " + GetType().Name + " / " + type.FullName);
				return -1;
			}
			
			if (!type.HasAttribute<SerializableAttribute>(false))
			{
				Debug.LogError("MessageProtocol.Add(): Message should have [Serializable]: " + GetType().Name + " / " + type.FullName);
				return -1;
			}
			
			Entry entry = new Entry();
			entry.Id = nextId++;
			entry.Type = type;
			entry.IsRequest = type.IsSubclassOf(typeof(RequestBase));
			entry.Direction = both;
			entry.Filter = filter;
            // The flag is computed here so that IsOverrideFilter needs only a single lookup.
            entry.IsOverrideFilter = filter != null && filter.Equals(Filter.Override);
			IdToEntry.Add(entry.Id, entry);
			typeToEntry.Add(entry.Type, entry);

			return entry.Id;
		}

		protected void Finish()
		{
			// Entries added after this call are not reflected in Hash or Id.
			Hash = 1;
			foreach (KeyValuePair<Type, Entry> iter in typeToEntry)
			{
				Entry entry = iter.Value;
				// With Hash at 1, an Id of 1 and a Direction value of 0, this gives 1 * 31 + 2 = 33.
				// Multiplying by 31 can overflow and wrap, which is allowed in an
				// unchecked context.
				Hash = Hash * 31 + entry.Id * ((int) entry.Direction + 2);
                // Each character of the type's full name is folded into the hash, so renaming or
                // moving a message type changes Hash.
                string fullName = entry.Type.FullName;
                for (int i = 0; i < fullName.Length; i++)
                {
                    Hash = Hash * 31 + fullName[i];
                }
			}
            // Id joins the class name and Hash, for example "EditorCommandProtocol / 12345" for a
            // Hash of 12345.
            Id = this.GetType().Name + " / " + Hash.ToString();
		}

		private string DumpString(byte[] data)
		{
			var sb = new System.Text.StringBuilder();
			sb.Append(data.Length + ": ");
			for (int i = 0; i < data.Length; i++)
			{
				byte ch = data[i];
				sb.Append(ch);
				sb.Append(' ');
			}
			return sb.ToString();
		}

        // members
		public Dictionary<int, Entry>	IdToEntry = new Dictionary<int, Entry>();
        public int Hash { get; private set; }
        public string Id { get; private set; }
		private int nextId;
		private Dictionary<Type, Entry> typeToEntry = new Dictionary<Type, Entry>();
	}
}
