/*
 * Recycles Packet objects under one lock, keeping each pooled packet in either a free list or a
 * used list. Spawn takes the free packet that is larger than the request by the smallest margin,
 * or creates a new one, and records it as used. Despawn resets it and moves it back to the free
 * list. Packets above 8192 bytes stay out of both lists and are closed on return. The constructor
 * fills the free list with 128-byte packets in advance.
 */
using System.Runtime.CompilerServices;
using System.Collections.Generic;

using UnityEngine;

namespace Melvezo
{
	public class PacketPool
	{
		/// <summary>
		/// Guards both lists in every public method that changes them; the count and size getters
		/// read the lists without taking it.
		/// </summary>
		private object lockObj = new object();

		private List<Packet> freePackets = new List<Packet>();
		private List<Packet> usedPackets = new List<Packet>();

		/// <summary>
		/// A pool with count free packets made in advance.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public PacketPool(int count)
		{
			Reserve(count);
		}


		public int TotalCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.FreeCount + this.UsedCount; }
		}

		public int FreeCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.freePackets.Count; }
		}

		public int UsedCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.usedPackets.Count; }
		}

		/// <summary>
		/// Sums each packet's Capacity, so the result is the number of bytes held; a long total
		/// avoids int overflow when there are many packets.
		/// </summary>
		public long FreeByteSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				long size = 0;
				for (int i = 0; i < this.freePackets.Count; i++)
				{
					size += this.freePackets[i].Capacity;
				}

				return size;
			}
		}

		public long UsedByteSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				long size = 0;
				for (int i = 0; i < this.usedPackets.Count; i++)
				{
					size += this.usedPackets[i].Capacity;
				}

				return size;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public Packet Spawn(int capacity = 128)
		{
			// Packets over 8192 bytes are never tracked, so Despawn must apply the same limit to
			// close them, dropping any that grew past it from the used list.
			if (capacity > 8192)
			{
				return new Packet(capacity);
			}

			lock (this.lockObj)
			{
				Packet packet = FetchPacket(capacity);
				if (packet == null)
				{
					packet = new Packet(capacity);
				}

				this.usedPackets.Add(packet);
				return packet;
			}
		}

		/// <summary>
		/// The packet must be removed from the used list before it is reset and freed, so returning
		/// the same packet twice logs an error the second time instead of adding it to the free
		/// list twice.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Despawn(Packet packet)
		{
			if (packet.Capacity > 8192)
			{
				lock (this.lockObj)
				{
					this.usedPackets.Remove(packet);
				}

				packet.Close();
				return;
			}

			lock (this.lockObj)
			{
				if (!this.usedPackets.Remove(packet))
				{
					Debug.LogError("PacketPool.Despawn(): The packet is not from this pool");
					return;
				}

				packet.Reset();
				this.freePackets.Add(packet);
			}
		}

		/// <summary>
		/// Handles the whole batch under one lock and then empties the caller's list, so the caller
		/// keeps no references to the returned packets.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Despawn(List<Packet> packets)
		{
			lock (this.lockObj)
			{
				for (int i = 0; i < packets.Count; i++)
				{
					Packet packet = packets[i];
					if (packet.Capacity > 8192)
					{
						this.usedPackets.Remove(packet);
						packet.Close();
					}
					else if (!this.usedPackets.Remove(packet))
					{
						Debug.LogError("PacketPool.Despawn(): The packet is not from this pool");
					}
					else
					{
						packet.Reset();
						this.freePackets.Add(packet);
					}
				}
			}

			packets.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			lock (this.lockObj)
			{
				this.freePackets.Clear();
				this.usedPackets.Clear();
			}
		}
		
		/// <summary>
		/// Only tops the free list up to count, so a list that already holds count or more packets
		/// is left unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Reserve(int count)
		{
			lock (this.lockObj)
			{
				if (this.freePackets.Count >= count)
				{
					return;
				}

				int remain = count - this.freePackets.Count;
				for (int i = 0; i < remain; i++)
				{
					this.freePackets.Add(new Packet(128));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Packet FindMinimumPacket()
		{
			Packet result = null;

			long capacity = long.MaxValue;
			for (int i = 0; i < this.freePackets.Count; i++)
			{
				Packet packet = this.freePackets[i];
				if (packet.Capacity >= capacity)
				{
					continue;
				}

				capacity = packet.Capacity;
				result = packet;
			}

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Packet FetchPacket(int requiredCapacity)
		{
			int foundIndex = -1;
			long minCapacity = long.MaxValue;

			for (int i = 0; i < this.freePackets.Count; i++)
			{
				long capacity = 0;
				Packet packet = this.freePackets[i];

				// The comparison is strict, so a packet exactly the requested size is never
				// chosen: for a request of 128 with free capacities 128, 256 and 512, the 256
				// packet wins with a margin of 128.
				if (requiredCapacity < packet.Capacity)
				{
					capacity = (packet.Capacity - requiredCapacity);
					if (capacity < minCapacity)
					{
						foundIndex = i;
						minCapacity = capacity;
					}
				}
			}

			// A value of -1 means no free packet is larger than the request, so Spawn creates a
			// new one.
			if (foundIndex != -1)
			{
				Packet found = this.freePackets[foundIndex];
				this.freePackets.SwitchingRemoveAt(foundIndex);
				return found;
			}

			return null;
		}
	}
}
