/*
 * Checks the pooling queue, lane picking, number-to-string cache and MD5 helper that gameplay
 * relies on, calling each directly without a Play session. DataStructure pairs a queue of live
 * items with a per-type stack pool. ManageDequeuedWithStack returns the LastDequeued item to the
 * pool once isVisible says it is out of view, then dequeues the next. PlatformTypeHelper keeps
 * static lane state, so each loop calls InitializeHelper first.
 */
using UnityEngine;
using Xunit;

// The rules that the gameplay rests on
public class RulesTests
{
	/// <summary>
	/// A level piece reduced to its height, which the visibility checks compare with the camera
	/// height.
	/// </summary>
	private class Piece
	{
		public float y;
	}

	[Fact]
	public void APieceThatLeavesViewReturnsToThePoolOnceAndTheNextBecomesTheLastDequeued()
	{
		DataStructure<Piece> ds = new DataStructure<Piece>();
		ds.SetDefaultQueue();
		ds.SetDefaultStack(type => new Piece(), 0, 0);
		Piece a = ds.GetAndEnqueue(type => new Piece(), 0);
		Piece b = ds.GetAndEnqueue(type => new Piece(), 0);
		a.y = 20f;
		b.y = 40f;
		// hasLast dereferences LastDequeued and would throw while that is null, so the later call
		// with an empty queue passing shows the method skips it then.
		System.Func<bool> hasLast = () => ds.queue.LastDequeued.y > -1000f;
		System.Func<int, float, bool> isVisible = (type, camY) => ds.queue.LastDequeued.y > camY;

		// no last dequeued yet: the check does not touch it, the first queued one becomes it
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 0f);
		Assert.Same(a, ds.queue.LastDequeued);
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 10f);
		Assert.Same(a, ds.queue.LastDequeued);

		// a at 20 is below camera 30, so a goes to the pool and b at 40 becomes LastDequeued; the
		// next GetAndEnqueue hands back a instead of building a new piece.
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 30f);
		Assert.Same(b, ds.queue.LastDequeued);
		Assert.Same(a, ds.GetAndEnqueue(type => new Piece(), 0));

		// b leaves view with a queued behind it, then a leaves view with nothing behind
		a.y = 60f;
		// b at 40 is below 50 and goes to the pool, making a at 60 next; at 70 a goes too and,
		// with nothing queued, LastDequeued turns null.
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 50f);
		Assert.Same(a, ds.queue.LastDequeued);
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 70f);
		Assert.Null(ds.queue.LastDequeued);
		ds.ManageDequeuedWithStack(hasLast, isVisible, 0, 70f);
		// The pool holds a and b once each, so two gets return both in some order, and the third
		// finds the pool empty and returns what the factory makes, here null.
		Piece first = ds.GetAndEnqueue(type => new Piece(), 0);
		Piece second = ds.GetAndEnqueue(type => new Piece(), 0);
		Piece third = ds.GetAndEnqueue(type => null, 0);
		Assert.NotSame(first, second);
		Assert.True((first == a && second == b) || (first == b && second == a));
		Assert.Null(third);
	}

	[Fact]
	public void APortalPositionStaysLastDequeuedUntilThePlayerIsPastIt()
	{
		CustomQueue<float> portals = new CustomQueue<float>();
		portals.Enqueue(49f);
		// A portal is visible while 49 > y - 8.5. At 57 that is 49 > 48.5 and it stays; at 58 it
		// is 49 > 49.5, so it is dropped and the float default 0 remains.
		System.Func<float, bool> isVisible = y => portals.LastDequeued > y - 8.5f;
		portals.ManageDequeued(e => e != 0f, isVisible, 0f);
		Assert.Equal(49f, portals.LastDequeued);
		portals.ManageDequeued(e => e != 0f, isVisible, 57f);
		Assert.Equal(49f, portals.LastDequeued);
		portals.ManageDequeued(e => e != 0f, isVisible, 58f);
		Assert.Equal(0f, portals.LastDequeued);
	}

	[Fact]
	public void LanesStayOnTheTrackAndPortalsComeAfterARunWithoutThem()
	{
		// A fixed seed makes the lane choices repeatable.
		Random.seed = 3;
		PlatformTypeHelper.InitializeHelper(5);
		Assert.Equal((int)PlatformType.Center, PlatformTypeHelper.CurrentPath);
		for (int i = 0; i < 200; i++)
		{
			int last = PlatformTypeHelper.CurrentPath;
			int lane = PlatformTypeHelper.GetNextPath();
			// With 5 lanes every pick is 0 to 4, and each call moves the previous current lane
			// into LastPath.
			Assert.InRange(lane, 0, 4);
			Assert.Equal(last, PlatformTypeHelper.LastPath);
		}

		for (int i = 0; i < 20; i++)
		{
			PlatformTypeHelper.InitializeHelper(5);
			PlatformTypeHelper.CurrentPath = i % 2 == 0 ? (int)PlatformType.FarLeft : (int)PlatformType.Right;
			for (int k = 0; k < 6; k++)
			{
				PlatformTypeHelper.AddNumberOfStructuresWithoutPortals();
			}
			// After six structures without portals, the next lane lies more than two lanes away
			// from the last.
			Assert.True(Mathf.Abs(PlatformTypeHelper.GetNextPath() - PlatformTypeHelper.LastPath) > 2);
		}

		for (int i = 0; i < 20; i++)
		{
			PlatformTypeHelper.InitializeHelper(5);
			PlatformTypeHelper.CurrentPath = (int)PlatformType.FarRight;
			PlatformTypeHelper.AddNumberOfNonStopPortals();
			PlatformTypeHelper.AddNumberOfNonStopPortals();
			// After two non-stop portals starting from FarRight, the next lane is Center or to its
			// right.
			Assert.True(PlatformTypeHelper.GetNextPath() >= (int)PlatformType.Center);
		}
	}

	[Fact]
	public void ScoresReadFromTheCacheAndOutsideIt()
	{
		Assert.Equal("-1", (-1).ToStringLookup());
		Assert.Equal("42", 42.ToStringLookup());
		// Cached values return the same string instance, and -1, -7 and 123456 still convert
		// correctly.
		Assert.Same(42.ToStringLookup(), 42.ToStringLookup());
		Assert.Equal("123456", 123456.ToStringLookup());
		Assert.Equal("-7", (-7).ToStringLookup());
	}

	[Fact]
	public void Md5SumIsTheLowercaseHexOfTheText()
	{
		Assert.Equal("5d41402abc4b2a76b9719d911017c592", CommonApp.Md5Sum("hello"));
	}
}
