/*
 * Holds pushed items and, on Update, passes each in push order to every NextQueue listener, then
 * removes it; Free drops the buffer and the listeners.
 */
using System.Collections.Generic;

namespace Assets.Scripts.com.dravazo.framewok.utils {
	public class NQueueBuffer<T> {
		public delegate void EventListener(NEnumQueue bEvent, T info);
		private event EventListener mOnNextQueue;

		private List<T> mInternalBuffer;
		public NQueueBuffer(){ mInternalBuffer = new List<T>(); }

		public void AddEventListener(NEnumQueue bEvent, EventListener target){
			switch(bEvent){
			case NEnumQueue.NextQueue:
				mOnNextQueue += target;
				break;
			}
		}

		public void RemoveEventListener(NEnumQueue bEvent, EventListener target){
			switch(bEvent){
			case NEnumQueue.NextQueue:
				mOnNextQueue -= target;
				break;
			}
		}

		public void Push(T info){
			mInternalBuffer.Add(info);
		}

		/// <summary>
		/// Empties the whole buffer in one call; items a listener pushes during dispatch are
		/// handled in this same call, and items are dropped when no listener is attached.
		/// </summary>
		public void Update(float dt){
			while(mInternalBuffer.Count > 0){
				T current = mInternalBuffer[0];
				if(mOnNextQueue != null)
					mOnNextQueue(NEnumQueue.NextQueue, current);
				mInternalBuffer.RemoveAt(0);
			}
		}

		public void Free(){
			mInternalBuffer = null;
			mOnNextQueue = null;
		}
	}
}
