/*
 * Holds a current score and a last-seen score that callers set; ScoreUpdated is raised with a new
 * score.
 */
using System;

namespace PelvaZo.Services.Interfaces
{
    public interface ITrustedAdvisorScoreService
    {
        event Action<int> ScoreUpdated;

        int Score { get; }

        int LastSeenScore { get; }

        void UpdateLastSeenScore(int score);
    }
}
