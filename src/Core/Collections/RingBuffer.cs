/*
 * Keeps the newest items in a fixed array and drops the oldest when a push exceeds capacity.
 * readIndex marks the oldest item and writeIndex the newest, both inclusive. Push, PushRange,
 * Reset, CopyItems, SkipItems and PopRange change the indices only while holding lockFlag;
 * GetCount and the index getters read them without it.
 */
using System;
using System.Threading;

namespace Core.Collections {
	/// <summary>
	/// Fixed-size circular buffer that overwrites its oldest items when full.
	/// </summary>
	class RingBuffer<T> where T : struct {
		/// <summary>
		/// Spin lock, 0 free and 1 held; a release that finds it not held throws
		/// InvalidOperationException.
		/// </summary>
		private int lockFlag;

		private readonly uint capacity;
		private volatile uint readIndex;
		private volatile uint writeIndex;

		private readonly T[] buffer;
		/// <summary>
		/// Needed because an empty buffer and a buffer with one item both have readIndex equal to
		/// writeIndex.
		/// </summary>
		private bool isEmpty;

		private RingBuffer() {

		}

		public RingBuffer(uint size) {
			capacity = size;
			buffer = new T[capacity];
			readIndex = 0;
			writeIndex = 0;
			lockFlag = 0;
			isEmpty = true;
		}

		/// <summary>
		/// Gets the number of items held in the ring buffer.
		/// </summary>
		public uint GetCount() {
			if (isEmpty) {
				return 0;
			}
			
			// Example: capacity 5, readIndex 3, writeIndex 1 holds slots 3, 4, 0 and 1, so the
			// count is 5 - 3 + 1 + 1 = 4.
			if (writeIndex < readIndex) {
				// The items wrap around the end of the buffer
				return capacity - readIndex + writeIndex + 1;
			}

			return writeIndex - readIndex + 1;
		}

		public uint GetReadIndex() {
			return readIndex;
		}

		public uint GetWriteIndex() {
			return writeIndex;
		}

		public uint GetCapacity() {
			return capacity;
		}


		/// <summary>
		/// Appends one item. Example: capacity 3, readIndex 0, writeIndex 2 is full, so readIndex
		/// moves to 1 and writeIndex wraps to 0, overwriting the oldest slot.
		/// </summary>
		public void Push(T item) {
			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			// Loop around if we are full, overwriting the previously written
			// elements.
			if (GetCount() == capacity) {
				readIndex++;
				if (readIndex == capacity)
					readIndex = 0;
			}

			if (!isEmpty) {
				// we are not at the zero'th element, increment end pointer
				writeIndex++;
			}
			
			if (writeIndex == capacity)
				writeIndex = 0;

			buffer[writeIndex] = item;

			isEmpty = false;

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}
		}

		public void Reset() {
			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			readIndex = 0;

			writeIndex = 0;

			isEmpty = true;

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}
		}


		/// <summary>
		/// Appends the items in order and throws if there are more than capacity. Example: capacity
		/// 4, readIndex 0, writeIndex 2, three items: one slot is free, so readIndex moves to 2.
		/// One item goes to slot 3 and two go to slots 0 and 1, ending with readIndex 2, writeIndex
		/// 1 and a count of 4.
		/// </summary>
		public void PushRange(T[] items) {
			if (items.Length > capacity)
				throw new InvalidOperationException("Too much data to insert.");

			if (items.Length == 0)
				return;

			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			int count = items.Length;
			uint free = capacity - GetCount();

			// Drop the oldest items that the new data overwrites.
			if (count - free > 0) {
				readIndex += (uint)(count - free);
				readIndex %= capacity;
			}

			if (!isEmpty)
				writeIndex++;

			isEmpty = false;

			if (writeIndex >= capacity)
				writeIndex = 0;

			int firstPart;
			if (capacity - writeIndex < count)
				firstPart = (int)(capacity - writeIndex);
			else
				firstPart = count;

			Array.Copy(items, 0, buffer, writeIndex, firstPart);
			// writeIndex ends on the last written slot, not one past it, which is why one is
			// subtracted.
			writeIndex += (uint)(firstPart - 1);

			if (writeIndex > capacity)
				throw new ArithmeticException("Arithmetic overflow");

			if (firstPart < count)
				writeIndex++;

			if (writeIndex == capacity)
				writeIndex = 0;

			if (firstPart < count) {
				Array.Copy(items, firstPart, buffer, writeIndex, count - firstPart);
				writeIndex += (uint)(count - firstPart - 1);
			}

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// Copies the whole backing array, stale slots included, along with the raw indices. A
		/// destination shorter than capacity receives nothing, and both positions are set to 0.
		/// </summary>
		public void CopyItems(Array destination, out uint readPosition, out uint writePosition) {
			if (destination.Length < capacity) {
				readPosition = 0;
				writePosition = 0;
				return;
			}

			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			Array.Copy(buffer, destination, capacity);
			readPosition = readIndex;
			writePosition = writeIndex;

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}
		}


		/// <summary>
		/// Discards up to count of the oldest items and returns how many were dropped. Dropping
		/// every item empties the buffer and resets both indices to 0.
		/// </summary>
		public uint SkipItems(int count) {
			if (isEmpty) {
				return 0;
			}

			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			uint av = GetCount();
			uint aw;
			if (count < av) {
				aw = (uint)count;
			} else {
				aw = av;
				isEmpty = true;
			}
			
			if (writeIndex < readIndex) {
				uint ax = (capacity - readIndex) > aw ? aw : (capacity - readIndex);
				readIndex += ax;

				if (readIndex > capacity) {
					throw new ArithmeticException("Arithmetic overflow");
				}
								
				if (readIndex == capacity)
					readIndex = 0;
				 					
				if (aw > ax) {
					readIndex += aw - ax;
				}
			} else {
				if ((writeIndex - readIndex + 1) < aw) {
					throw new ArithmeticException("Arithmetic overflow");
				} else {
					readIndex += aw;
				}
			}

			if (isEmpty) {
				readIndex = 0;
				writeIndex = 0;
			}

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}

			return aw;
		}

		/// <summary>
		/// Moves up to destination.Length of the oldest items into destination, starting at index 0
		/// and oldest first, and returns how many were moved. Example: capacity 5, readIndex 3,
		/// writeIndex 1, destination length 3: slots 3 and 4 are copied, readIndex wraps to 0, slot
		/// 0 follows, and readIndex ends at 1 with one item left.
		/// </summary>
		public uint PopRange(Array destination) {
			if (isEmpty) {
				return 0;
			}

			while (Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);

			uint le = GetCount();
			uint aw;
			if (destination.Length < le) {
				aw = (uint)destination.Length;
			} else {
				aw = le;
				isEmpty = true;
			}

			if (writeIndex < readIndex) {
				uint ax = (capacity - readIndex) > aw ? aw : (capacity - readIndex);
				Array.Copy(buffer, readIndex, destination, 0, ax);
				readIndex += ax;

				if (readIndex > capacity) {
					throw new ArithmeticException("Arithmetic overflow");
				}
								
				if (readIndex == capacity) {
					readIndex = 0;
				}

				if (aw > ax) {
					Array.Copy(buffer, readIndex, destination, (int) ax, aw - ax);
					readIndex += aw - ax;
				}
			} else {
				if ((writeIndex - readIndex + 1) < aw) {
					throw new ArithmeticException("Arithmetic overflow");
				} else {
					Array.Copy(buffer, readIndex, destination, 0, aw);
					readIndex += aw;
				}
			}

			if (isEmpty) {
				readIndex = 0;
				writeIndex = 0;
			}

			if (Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) {
				throw new InvalidOperationException();
			}

			return aw;
		}
	}
}
