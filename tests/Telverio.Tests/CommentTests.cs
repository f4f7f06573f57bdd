/*
 * Drives the app through a walk or place page's rating form and checks both the device's screen
 * dumps and the JSON files the content server stores. The device tests start on a copy of the
 * installed data through the shared fixture. Each takes a baseline from comments.json or
 * notes.json with Held, acts through DeviceSession commands, quits, then reads the files again.
 * The last test instead calls the app's posting methods in-process with the server stopped, inside
 * an EscapeRecorder. It restarts the server afterwards so the rest of the collection still reaches
 * it.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Telverio.Tests
{
	/// <summary>The rating and comment form of a walk or POI page, and the comment list.</summary>
	[Collection("app")]
	public class CommentTests
	{
		/// <summary>
		/// One fixture serves the whole collection, so its server data keeps what earlier tests
		/// posted. That is why tests compare counts against a baseline rather than fixed totals.
		/// </summary>
		readonly AppFixture app;

		public CommentTests(AppFixture app)
		{
			this.app = app;
		}

		/// <summary>What the content server holds for a walk or POI (comments.json, notes.json).</summary>
		JToken[] Held(string file, int id)
		{
			// Parses the whole file on each call and keeps the entries whose id matches. The int
			// cast throws on an entry without an id.
			return JArray.Parse(File.ReadAllText(Path.Combine(app.Server.DataDir, file))).Where(t => (int)t["id"] == id).ToArray();
		}

		/// <summary>The breakdown rows of the form: label, then count.</summary>
		static string[] Breakdown(string screen)
		{
			// Pairs each label TextView with the next count TextView in dump order. The lazy match
			// and the quote-free gap stop a row from reaching into the next one. For example, a
			// label "Bien" followed by a count "(1 commentaire)" gives "Bien (1 commentaire)".
			return Regex.Matches(screen, "ltxt_desc TextView \"(.*?)\"[^\"]*?ltxt TextView \"(.*?)\"").Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
		}

		[Fact]
		public void ANoteAloneIsPostedFromThePlacePage()
		{
			// Baseline for place 201, since earlier tests on the same server data may already have
			// added notes.
			int notes = Held("notes.json", 201).Length;
			using (var device = app.StartOnMainScreen())
			{
				device.TapRow("gallery", "Cathédrale Notre-Dame d'Amiens");
				device.Send("tap note");
				device.Send("wait 1");
				string form = device.Send("screen");
				Assert.Contains("title TextView \"Cathédrale\"", form);
				Assert.Contains("ctxt_title TextView \"Votre avis sur ce lieu\"", form);
				Assert.Contains("ctxt_titleNote TextView \"Notez ce lieu\"", form);
				// Five rows from the lowest note to the highest. The one note the data already
				// holds for this place counts under the fourth label.
				Assert.Equal(new[] { "Sans intérêt (0 commentaire)", "Moyen (0 commentaire)", "Bien (0 commentaire)", "Très bien (1 commentaire)", "Excellent (0 commentaire)" }, Breakdown(form));

				// The third star is checked alone and its label shown, so the note that is posted
				// should read 3.
				device.Send("tap com_star3");
				form = device.Send("screen");
				Assert.Contains("com_star3 widgetImageButtonCustomisable [checked]", form);
				Assert.DoesNotContain("com_star4 widgetImageButtonCustomisable [checked]", form);
				Assert.Contains("com_txt_note TextView \"Bien\"", form);

				// A place takes a note without author nor e-mail; the comment list opens.
				device.Send("tap com_btnSend");
				// The wait lets the post reach the server and the comment list open before the
				// screen is read.
				device.Send("wait 1");
				Assert.Contains("Posté le 21 août 2026 par Lucie", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
			// The new note is the last entry for the place, and it carries the third star's value.
			JToken[] held = Held("notes.json", 201);
			Assert.Equal(notes + 1, held.Length);
			Assert.Equal(3, (int)held.Last()["note"]);
		}

		[Fact]
		public void TheFormCountsNoCommentWhenTheyCannotBeRead()
		{
			// Keeps the file's text so the finally block can put it back, because the other tests
			// read the same server data.
			string file = Path.Combine(app.Server.DataDir, "comments.json"), saved = File.ReadAllText(file);
			using (var device = app.StartOnMainScreen())
			{
				device.TapRow("gallery", "Hortillonnages");
				// A lone bracket makes the comments unreadable while the form loads. The form is
				// opened inside the try so the file is restored even if that step fails.
				File.WriteAllText(file, "[");
				try
				{
					device.Send("tap widgetIconNote");
					device.Send("wait 1");
				}
				finally
				{
					File.WriteAllText(file, saved);
				}
				// With nothing readable, every row counts zero and the form still opens.
				Assert.Equal(new[] { "Sans intérêt (0 commentaire)", "Moyen (0 commentaire)", "Bien (0 commentaire)", "Très bien (0 commentaire)", "Excellent (0 commentaire)" }, Breakdown(device.Send("screen")));
				Assert.Equal(0, device.Quit());
			}
		}

		[Fact]
		public void ACommentNeedsItsAuthorAndEmailThenIsPostedWithItsNote()
		{
			// The random suffix makes this comment unique, so Single below finds this post among
			// those that earlier runs left.
			string text = "Balade faite en famille " + Guid.NewGuid().ToString("N").Substring(0, 6);
			int comments = Held("comments.json", 101).Length, notes = Held("notes.json", 101).Length;
			using (var device = app.StartOnMainScreen())
			{
				// TapRow returns what the device printed during its wait, including its ad and
				// analytics log lines.
				string opened = device.TapRow("gallery", "Hortillonnages");
				// The walk page asks for its banner, interstitial and video: none is served.
				foreach (int format in new[] { 2001, 2002, 2003 })
					Assert.Contains("ad: load failed (site 10001 page 300001 format " + format + ")", opened);
				Assert.Contains("analytics: event UI/Show Balade/Hortillonnages Les jardins flottants d'Amiens", opened);

				device.Send("tap widgetIconNote");
				device.Send("wait 1");
				string form = device.Send("screen");
				Assert.Contains("ctxt_title TextView \"Votre avis sur cette balade\"", form);
				// Each note is counted under the label that its stars show: Paul's 3, Marie's 5.
				Assert.Contains("Bien (1 commentaire)", Breakdown(form));
				Assert.Contains("Excellent (1 commentaire)", Breakdown(form));
				// Four stars are picked before any send, so even the refused attempts below carry
				// a note.
				device.Send("tap com_star4");

				// A walk needs the author and the e-mail, for a note alone too.
				device.Send("tap com_btnSend");
				Assert.Contains("== dialog \"Vous devez renseigner les champs auteur et email\"", device.Send("screen"));
				device.Send("dialog Fermer");
				device.Send("text edit_comment " + text);
				device.Send("text edit_author Léa");
				device.Send("tap com_btnSend");
				// An author without an e-mail is refused in the same way as an empty form.
				Assert.Contains("== dialog \"Vous devez renseigner les champs auteur et email\"", device.Send("screen"));
				device.Send("dialog Fermer");
				// The pause gives any request that was wrongly sent time to land before the counts
				// are checked as unchanged.
				device.Send("wait 0.5");
				Assert.Equal(comments, Held("comments.json", 101).Length);
				Assert.Equal(notes, Held("notes.json", 101).Length);

				device.Send("text edit_mail lea@example.org");
				device.Send("tap com_btnSend");
				device.Send("wait 1");
				string list = device.Send("screen");
				// The expected date is today's, written in the French culture that the fixture
				// also sets for the app.
				Assert.Contains("eltLabelItemCommentDate TextView \"Posté le " + DateTime.Now.ToString("dd MMMM yyyy", new CultureInfo("fr-FR")) + " par Léa\"", list);
				Assert.Contains("eltLabelItemCommentMessage TextView \"" + text + "\"", list);
				// The list holds the walk's comments only, not the place's (Lucie's).
				Assert.DoesNotContain("Lucie", list);

				// Back from the list shows the form alone, back again the walk page.
				device.Send("back");
				form = device.Send("screen");
				Assert.Contains("com_btnSend Button", form);
				Assert.DoesNotContain("fragment_balade_title", form);
				device.Send("back");
				Assert.Contains("fragment_balade_title TextView \"Hortillonnages\"", device.Send("screen"));
				Assert.Equal(0, device.Quit());
			}
			// Single throws if the unique text matches no entry or more than one.
			JToken posted = Held("comments.json", 101).Single(c => (string)c["content"] == text);
			Assert.Equal("Léa", (string)posted["author"]);
			Assert.Equal("lea@example.org", (string)posted["author_email"]);
			// Its note goes with the comment (setCommentNote), not as a note of its own.
			Assert.Equal(4, (int)posted["note_moy"]);
			Assert.Equal(notes, Held("notes.json", 101).Length);
		}

		[Fact]
		public void PostingOrReadingNotesWithoutNetworkDoesNotCrash()
		{
			// A fresh data folder and an in-process Main, because this test calls VersionManager
			// directly rather than going through the device.
			app.NewStart();
			var walk = new telverio.Balade { id = 102 };
			var place = new telverio.POI { id = 203 };
			var comment = new telverio.Comment { author = "Léa", author_email = "lea@example.org", content = "Belle balade", note_moy = 4, comment_id = 1 };
			var recorder = new EscapeRecorder();
			// With the server stopped, every request these calls make fails, and that failing path
			// is what the test exercises.
			app.Server.Stop();
			try
			{
				// Each call starts async work. Run returns only once that work has ended, and any
				// exception that escapes it or its callbacks is kept in Escaped.
				recorder.Run(() => {
					telverio.VersionManager.Instance.PostNoteForBaladeAsync(walk, 4);
					telverio.VersionManager.Instance.PostNoteForPOIAsync(place, 4);
					telverio.VersionManager.Instance.PostCommentForBaladeAsync(walk, comment);
					telverio.VersionManager.Instance.PostCommentForPOIAsync(place, comment);
					telverio.VersionManager.Instance.PostCommentNoteAsync(comment);
					new telverio.NoteAdapter(app.Activity, 102, null);
				});
			}
			finally
			{
				// Restarts on the same port, because the proxy URL set in the environment and
				// given to later devices points at it.
				app.Server.Start(app.Server.Port);
			}
			Assert.Null(recorder.Escaped);
		}
	}
}
