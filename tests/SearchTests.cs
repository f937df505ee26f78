/*
 * Runs searches for a hosted game on the LAN from the main menu, both in-process with no host and
 * across two runner processes, with and without the master option passed to Host and Join. The
 * cases cover a search that finds nothing, a cancelled search, a successful join, and a join
 * refused after the teacher has gone back.
 */
using UnityEngine;
using Xunit;

namespace Tests
{
	// Finding a game from the main menu.
	public class SearchTests : Harness
	{
		[Fact]
		public void LanSearchWithNobodyHostingEndsNotFoundAndCanRunAgain()
		{
			// 300 unpaced frames are enough for a search with no host to give up.
			Run("click 510 455", "frames 300");
			Assert.True(Logged("log: Ο εξυπηρετητής δεν βρέθηκε..."));
			Assert.True(Shows("No game found"));
			// Clicking again after a failed search starts a new one.
			Run("click 510 455", "frames 1");
			Assert.True(Shows("Searching"));
		}

		[Fact]
		public void CancelStopsASearch()
		{
			// A second click at the same point, ten frames in, cancels the search, so the
			// not-found message must never be logged.
			Run("click 510 455", "frames 10", "click 510 455", "frames 300");
			Assert.True(Logged("Ακύρωση αναζήτησης..."));
			Assert.False(Logged("δεν βρέθηκε"));
			Assert.True(Shows("Search for a game"));
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void TeacherIsFoundAndJoined(bool master)
		{
			using (var teacher = new Peer())
			using (var student = new Peer())
			{
				teacher.Host(2, master);
				student.Join(master);
				// Saw rather than Expect, because Join already waited past the line with the
				// address.
				Assert.True(student.Saw("Βρέθηκε ο κόσμος 'Level1.xml' στην IP = 127.0.0.1"));
				student.Expect("Connected to the server");
				teacher.Expect("Player connected");
			}
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void AfterTheTeachersBackNothingIsFoundAndJoinIsRefused(bool master)
		{
			using (var teacher = new Peer())
			using (var student = new Peer())
			{
				teacher.Host(2, master);
				// Repeats Join step by step, so the teacher can go back after the game is found
				// but before the student connects.
				if (master) student.Send("click 510 365");
				student.Send("click 510 455");
				student.Expect("127.0.0.1");
				teacher.Send("click 60 738");
				teacher.Expect("GameStopped");
				student.Send("click 510 495");
				student.Expect("ConnectionRefused");
				Assert.True(student.Shows("Could not connect to the server"));
				student.Send("click 520 290");
				if (master) student.Send("click 510 365");
				student.Send("click 510 455");
				// Allows 30 seconds instead of the default 20 so the second search has time to end
				// with nothing found.
				student.Expect("δεν βρέθηκε", 30);
			}
		}
	}
}
