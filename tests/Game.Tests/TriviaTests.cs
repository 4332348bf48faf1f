/*
 * Plays trivia levels through the Game2Scene harness, checking where the question group comes from
 * and how answers and the timer are counted. The first test plays one level. In it the timer stays
 * at zero until an answer is requested, only the first click on a question counts, and an
 * unanswered question scores as incorrect. The theory chooses the group's source from a saved
 * level and the offline flag. Both tests require that Game2Scene recorded no exceptions.
 */
using System.Linq;
using Scripts.com.game.rentevel.data;
using Scripts.com.game.trivia_engine.configuration;
using Xunit;

namespace Game.Tests
{
    public class Game2TriviaTests
    {
        [Fact]
        public void PlayALevel_QuestionsFromTheService_TimerAfterTheQuestion_OneAnswerEach_TimeoutIsWrong()
        {
            using (Game2Scene s = new Game2Scene())
            {
                s.Play();
                Assert.Equal(2, s.Group.Count);
                Assert.All(s.Group.Questions, q => Assert.StartsWith("Sensibio nivel 1", q.Question));

                s.Until(() => s.Minigame.CurrentGame != null);
                // Thirty steps taken before Answer still leave TimeSpentPlaying at 0.
                s.Step(30);
                Assert.Equal(0f, s.Minigame.TimeSpentPlaying);

                s.Answer();
                s.ClickAnswer(s.CorrectIndex);
                // (CorrectIndex + 1) % 3 always picks a wrong answer of three, so index 2 gives 0.
                // This second click on the same question is not counted, and both totals stay as
                // the first click left them.
                s.ClickAnswer((s.CorrectIndex + 1) % 3);
                Assert.Equal(1, s.Minigame.CorrectAnswer_ByUser);
                Assert.Equal(0, s.Minigame.IncorrectAnswer_ByUser);

                // The second question is left to time out, which adds one incorrect answer.
                s.WaitForEnd();
                Assert.Equal(1, s.Minigame.CorrectAnswer_ByUser);
                Assert.Equal(1, s.Minigame.IncorrectAnswer_ByUser);
                Assert.Equal("", Game2Scene.Exceptions());
            }
        }

        // A saved group of the level first; saved groups of other levels only, the service's
        // (TV_RentevelGame.cs:203-208); a first offline run with no save file, the offline group (:243).
        [Theory]
        [InlineData(1, false, EnumTV_Spectrum.Sensibio, "Guardada", 2)]
        [InlineData(3, false, EnumTV_Spectrum.Sensibio, "Sensibio nivel 1", 2)]
        [InlineData(0, true, EnumTV_Spectrum.Offline, "", 6)]
        public void QuestionGroup_SavedFirst_ThenTheService_ThenOffline(int savedLevel, bool offline, EnumTV_Spectrum spectrum, string start, int count)
        {
            using (Game2Scene s = new Game2Scene(!offline))
            {
                // A group saved for level 1 is used, giving the Guardada questions; one saved for
                // level 3 is ignored, so the service's Sensibio nivel 1 group is used.
                if (savedLevel > 0) Game2Scene.SaveQuestions(savedLevel, 1, 1, 1);
                TV_StaticSettings.IsPlayingOffline = offline;
                s.Play();
                Assert.Equal(spectrum, s.Group.Spectrum);
                Assert.Equal(count, s.Group.Count);
                Assert.All(s.Group.Questions, q => Assert.StartsWith(start, q.Question));
                Assert.Equal("", Game2Scene.Exceptions());
                if (offline)
                {
                    // The cleanser used before the treatment is marked right, not a frequency.
                    dtTV_Question cleanser = dtTV_QuestionGroup.CreateForOfflineMode(spectrum, "", 1).Questions.Single(q => q.Question.Contains("limpiar"));
                    Assert.Equal("Sensibio H2O", cleanser.Answers[cleanser.CorrectIndex]);
                }
            }
        }
    }
}
