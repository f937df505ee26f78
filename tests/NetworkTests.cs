/*
 * Runs a class over the network with three runner processes: a teacher that hosts for two players
 * and the students Bob and Carol. Start brings all three to GameStarted, and each test then drives
 * them by sending commands and waiting for output lines. xUnit creates a new instance, and so new
 * processes, for each test, and Dispose shuts them down afterwards.
 */
using System;
using Xunit;

namespace Tests
{
	// A teacher and students, each a runner process on this machine, on Level1.
	public class NetworkTests : IDisposable
	{
		/// <summary>
		/// Screen points of the command buttons, passed to Peer.Program, which drags them into the
		/// program slots.
		/// </summary>
		const string Forward = "40 40", Left = "40 112", Right = "110 112", Action = "180 40";
		readonly Peer teacher = new Peer(), bob = new Peer(), carol = new Peer();

		void Start()
		{
			// The order matters: Bob must reach WaitingOtherPlayers before Carol joins, because
			// the class only starts once the second of the two student places is filled.
			teacher.Host();
			bob.Name("Bob");
			bob.Join();
			bob.Expect("WaitingOtherPlayers");
			carol.Name("Carol");
			carol.Join();
			bob.Expect("GameStarted");
			carol.Expect("GameStarted");
			teacher.Expect("GameStarted");
		}

		public void Dispose()
		{
			// Students are closed before the teacher that hosts them.
			carol.Dispose();
			bob.Dispose();
			teacher.Dispose();
		}

		[Fact]
		public void ClassStartsWhenAllHaveJoined()
		{
			Start();
			Assert.True(teacher.Saw("Λήφθηκαν δεδομένα του παίκτη...Bob") && teacher.Saw("Λήφθηκαν δεδομένα του παίκτη...Carol"));
			Assert.True(teacher.Shows(") Bob[alien]") && teacher.Shows(") Carol[alien]"));
			Assert.True(bob.Saw("Created object with name = Bob") && carol.Saw("Created object with name = Carol"));
			Assert.True(carol.Saw("Setting selected player to 1 of 2"));
			Assert.False(bob.Saw("CreateObject() ->") || bob.Saw("error:"));
		}

		[Fact]
		public void TakenNameOrTeacherIsRefused()
		{
			teacher.Host();
			bob.Name("Bob");
			bob.Join();
			bob.Expect("WaitingOtherPlayers");
			// "bob" differs from the taken "Bob" only in case, and it is still refused.
			carol.Name("bob");
			carol.Join();
			carol.Expect("InvalidPlayerName");
			Assert.True(carol.Shows("This name is taken or not allowed"));
			// Dismisses the refusal message so that the next Name and Join start from the menu.
			carol.Send("click 520 290");
			carol.Name("Teacher");
			carol.Join();
			carol.Expect("InvalidPlayerName");
		}

		[Fact]
		public void ServerRunsTheProgramsAndTellsWinnerAndLoser()
		{
			Start();
			bob.Program(Forward, Forward, Forward);
			teacher.Expect("Λήψη εντολής του παίκτη Bob -> 1");
			bob.Expect("Νίκησες!!!");
			carol.Expect("Έχασες!!!");
			Assert.True(bob.Shows("You won!") && carol.Shows("You lost!"));
			carol.Send("dump Player");
			// Three Forwards carried Bob from (3, 1) to the target tile, and Carol's copy of
			// Player shows the same end point.
			carol.Expect("Player tag=Untagged layer=0 pos=(3.0, 0.5, 4.0)");
		}

		[Fact]
		public void ObstacleStopsAndWallFallComesBack()
		{
			Start();
			bob.Program(Right, Forward);
			bob.Expect("Σύγκρουση!!!");
			carol.Program(Right, Right, Forward, Forward);
			teacher.Expect("Carol -> Collision with -> Wall");
			// After the fall, Carol is put back at the start tile (3, 1).
			teacher.Expect("Reseting player to -> (3.0, 0.5, 1.0)");
		}

		[Fact]
		public void ActionRemovesTheObjectOnEveryPeer()
		{
			Start();
			bob.Program(Left, Action);
			foreach (Peer p in new[] { teacher, bob, carol })
				p.Expect("Action connected to -> 8,Row6Tile6,Bob");
		}

		[Fact]
		public void ChatReachesEveryone()
		{
			Start();
			bob.Send("click 300 750", "type hello", "key Return");
			teacher.Send("click 300 750", "type hi", "click 780 750", "frames 5");
			foreach (Peer p in new[] { teacher, bob, carol })
				Assert.True(p.Shows(" Bob : hello") && p.Shows(" teacher : hi"));
			// The assertions expect that, after these two key presses, the TextArea at
			// (200,10,400,300) is shown and the window at (120,568,714,200) is not.
			bob.Send("key ctrl+M", "key ctrl+BackQuote");
			Assert.True(bob.Shows("TextArea (200,10,400,300)"));
			Assert.False(bob.Shows("Window (120,568,714,200)"));
		}

		[Fact]
		public void KickedStudentIsRefusedAndLeavesTheList()
		{
			Start();
			// The assertions expect these three teacher clicks to refuse and disconnect Bob.
			teacher.Send("click 900 222", "click 856 197", "click 420 434");
			bob.Expect("ConnectionRefused");
			teacher.Expect("Player disconnected from");
			Assert.True(bob.Shows("Could not connect to the server"));
			Assert.False(teacher.Shows(") Bob[alien]"));
		}

		[Fact]
		public void LateJoinerIsDropped()
		{
			Start();
			// Teacher.Host was set up for two players and both places are taken, so a third
			// student is refused.
			using (var dave = new Peer())
			{
				dave.Name("Dave");
				dave.Join();
				dave.Expect("ConnectionRefused");
			}
		}

		[Fact]
		public void LeaversAreRemovedAndTheLastEndsTheClass()
		{
			Start();
			bob.Send("click 388 112");
			teacher.Expect("Player disconnected from");
			Assert.False(teacher.Shows(") Bob[alien]"));
			Assert.True(bob.Shows("Single player"));
			carol.Send("click 388 112");
			teacher.Expect("Player disconnected from");
			// The teacher is given a few frames to return to the menu after the last student
			// leaves.
			teacher.Send("frames 5");
			Assert.True(teacher.Shows("Single player"));
		}

		[Fact]
		public void TeachersBackEndsTheClass()
		{
			Start();
			// The same point that the student peers click to leave is clicked here by the teacher.
			teacher.Send("click 60 738");
			bob.Expect("Disconnected from the server");
			carol.Expect("Disconnected from the server");
			bob.Send("click 520 290", "frames 2");
			Assert.True(bob.Shows("Single player") && teacher.Shows("Single player"));
		}
	}
}
