using System;
using System.Collections;
using System.Collections.Generic;
using Code.Settings;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.Code.Core.LeaderBoardManager
{
    /// <summary>
    /// The boards on the game's web server (GameSettings.LeaderBoardUrl), over WWW: pages of a board, the player's own
    /// line, the player's scores and name changes. A board reply is JSON:
    /// {"start": the place asked from, "scores": [{"rank": place on the board from 1, "score", "playerName", "extra": {"GunId"}}]}.
    /// The player's name is the nickname and the uid (RecordData.GetPlayerName); the boards show the nickname.
    /// </summary>
    public class LeaderBoardManager : MonoBehaviour
    {
        private static LeaderBoardManager _instance;

        public static LeaderBoardManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    var holder = new GameObject("LeaderBoardManager");
                    DontDestroyOnLoad(holder);
                    _instance = holder.AddComponent<LeaderBoardManager>();
                }
                return _instance;
            }
        }

        private readonly HashSet<string> _pagesAsked = new HashSet<string>();

        /// <summary>
        /// Asks for count lines of a board from place start (0 = the best); the callback gets the reply ("" when the
        /// request failed). False (and no callback) when the same page is still being asked for.
        /// </summary>
        public bool RequestScoresBy(LeaderBoardType type, int start, int count, Action<string> callback)
        {
            var url = string.Format("{0}/leaderboard/{1}?start={2}&count={3}", GameSettings.LeaderBoardUrl, type, start, count);
            if (!_pagesAsked.Add(url))
            {
                return false;
            }
            StartCoroutine(Send(new WWW(url), (reply) =>
            {
                _pagesAsked.Remove(url);
                callback(reply);
            }));
            return true;
        }

        /// <summary>
        /// Asks for the player's own line on a board; the callback runs only when the player has a line there.
        /// </summary>
        public void RequestMyScoreBy(LeaderBoardType type, Action<string> callback)
        {
            var url = string.Format("{0}/leaderboard/{1}/player?name={2}", GameSettings.LeaderBoardUrl, type, WWW.EscapeURL(GetPlayerName()));
            StartCoroutine(Send(new WWW(url), (reply) =>
            {
                if (ToScoreArray(reply) != null)
                {
                    callback(reply);
                }
            }));
        }

        /// <summary>
        /// Puts a finished game's score on the board of its mode under the player's name, with the player's main gun.
        /// The server keeps each player's best there and today's best on the today board.
        /// </summary>
        public void SubmitScore(LeaderBoardType type, int score)
        {
            var extra = new ScoreExtraInfo { GunId = GameSettings.Instance.PlayerSaveData.EquipmentData.Weapon1.ItemId };
            var form = new WWWForm();
            form.AddField("playerName", GetPlayerName());
            form.AddField("score", score);
            form.AddField("extra", JsonConvert.SerializeObject(extra));
            StartCoroutine(Send(new WWW(string.Format("{0}/leaderboard/{1}", GameSettings.LeaderBoardUrl, type), form), null));
        }

        /// <summary>
        /// Gives the player a new nickname (cleaned; the uid stays), here and on every board; the callback runs when the
        /// server has answered.
        /// </summary>
        public void UpdateUserName(string name, Action callback)
        {
            var oldName = GetPlayerName();
            var newName = Clean(name) + oldName.Substring(GetNickName(oldName).Length);
            GameSettings.Instance.PlayerSaveData.MyRecordData.UserName = newName;
            GameSettings.ScheduleSave();

            var form = new WWWForm();
            form.AddField("oldName", oldName);
            form.AddField("newName", newName);
            StartCoroutine(Send(new WWW(GameSettings.LeaderBoardUrl + "/leaderboard/rename", form), (reply) =>
            {
                if (callback != null)
                {
                    callback();
                }
            }));
        }

        /// <summary>
        /// The lines of a page reply, best first, each ranked from the page's first line (1); null when the reply
        /// has none.
        /// </summary>
        public List<Score> ToListLowToHigh(string data)
        {
            var scores = Parse(data);
            if (scores == null)
            {
                return null;
            }
            scores.Sort((a, b) => a.rank - b.rank);
            return scores;
        }

        /// <summary>
        /// The lines of a reply as they came; null when there is none (e.g. the player has no score on the board).
        /// </summary>
        public Score[] ToScoreArray(string data)
        {
            var scores = Parse(data);
            if (scores == null || scores.Count == 0)
            {
                return null;
            }
            return scores.ToArray();
        }

        public string GetPlayerName()
        {
            return GameSettings.Instance.PlayerSaveData.MyRecordData.GetPlayerName();
        }

        public string GetNickName(string playerName)
        {
            return GameSettings.Instance.PlayerSaveData.MyRecordData.GetNickName(playerName);
        }

        public string Clean(string name)
        {
            return GameSettings.Instance.PlayerSaveData.MyRecordData.Clean(name);
        }

        private List<Score> Parse(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            ScoresReply reply;
            try
            {
                reply = JsonConvert.DeserializeObject<ScoresReply>(data);
            }
            catch (JsonException e)
            {
                Logger.LogWarningFormat("leaderboard reply not understood: {0}", e.Message);
                return null;
            }
            if (reply == null || reply.scores == null)
            {
                return null;
            }
            foreach (var score in reply.scores)
            {
                score.rank -= reply.start;
                score.displayName = GetNickName(score.playerName);
            }
            return reply.scores;
        }

        private IEnumerator Send(WWW www, Action<string> callback)
        {
            yield return www;
            var reply = www.text;
            if (www.error != null)
            {
                Logger.LogWarningFormat("leaderboard request failed: {0}", www.error);
                reply = string.Empty;
            }
            if (callback != null)
            {
                callback(reply);
            }
        }

        private class ScoresReply
        {
            public int start;
            public List<Score> scores;
        }
    }
}
