using System;
using System.Collections.Generic;

public class CustomQueue<T> : Queue<T> {
	public T LastDequeued;

	// When there is no last dequeued item, or it is no longer visible at y, the next queued item becomes the last dequeued
	public void ManageDequeued (Func<T, bool> hasLastDequeued, Func<float, bool> isLastDequeuedVisible, float y) {
		if (!hasLastDequeued(LastDequeued) || !isLastDequeuedVisible(y)) {
			LastDequeued = Count > 0 ? Dequeue() : default(T);
		}
	}
}
