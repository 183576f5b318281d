using System;
using System.Collections.Generic;

// the items in use (queue) and a pool of free ones (stack)
public struct DataStructure<T> where T : class {
	public CustomQueue<T> queue;
	private Stack<T> stack;

	public void SetDefaultQueue () {
		queue = new CustomQueue<T>();
	}

	public void SetDefaultStack (Func<int, T> create, int type, int count) {
		stack = new Stack<T>();
		for (int i = 0; i < count; i++) {
			stack.Push(create(type));
		}
	}

	public void SetDefaultStack (Func<T> create, int count) {
		SetDefaultStack(type => create(), 0, count);
	}

	public T GetAndEnqueue (Func<int, T> create, int type) {
		var item = stack.Count > 0 ? stack.Pop() : create(type);
		queue.Enqueue(item);
		return item;
	}

	public T GetAndEnqueue (Func<T> create) {
		return GetAndEnqueue(type => create(), 0);
	}

	// When the last dequeued item has gone out of view below the camera, it goes back to the pool and the next queued item becomes the last dequeued
	public void ManageDequeuedWithStack (Func<bool> hasLastDequeued, Func<int, float, bool> isVisible, int type, float camY) {
		bool hasLast = queue.LastDequeued != null && hasLastDequeued();
		if (hasLast && isVisible(type, camY)) {
			return;
		}
		if (hasLast) {
			stack.Push(queue.LastDequeued);
		}
		queue.LastDequeued = queue.Count > 0 ? queue.Dequeue() : null;
	}

	public void ManageDequeuedWithStack (Func<bool> hasLastDequeued, Func<float, bool> isVisible, float camY) {
		ManageDequeuedWithStack(hasLastDequeued, (type, y) => isVisible(y), 0, camY);
	}
}
