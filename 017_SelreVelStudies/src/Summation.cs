/*
 * Keeps a running sum over the last count values. Add drops the oldest value once the window is
 * full, appends the new one and returns the sum. HasValue becomes true once count values are held.
 */
using System.Collections.Generic;

namespace SelreVel.Studies
{
	public class Summation
	{
		private int count;
		private Queue<double> queue;
		private double sum;

		public Summation(int count)
		{
			this.count = count;
			this.queue = new Queue<double>(count);
		}

		public bool HasValue
		{
			get { return queue.Count == count; }
		}

		public double Value
		{
			get { return sum; }
		}

		public double Add(double value)
		{
			if (queue.Count == count)
			{
				sum -= queue.Dequeue();
			}
			queue.Enqueue(value);
			sum += value;
			return sum;
		}
	}
}
