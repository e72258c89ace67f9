/*
 * Represents a Scoreoid player keyed by this device's unique identifier and keeps one cached
 * current user. CurrentUser returns the cache when it is set. Otherwise it queries getPlayer, and
 * when the reply is an error object it calls CreateUser with the same identifier, then retries
 * CurrentUser on success. CreateUser posts createPlayer and records analytics events for a new
 * user. SetScore posts a score under the cached user's username. The public properties are the
 * JSON fields a player record is deserialized into.
 */
using UnityEngine;
using System.Collections.Generic;
using Plugins.Json;
using Plugins.GoogleAnalytics;


namespace Plugins.Scoreoid {
    public class ScoreoidUser {
        public delegate void GetUserCallback(Error error, ScoreoidUser user);
        protected delegate void SetScoreCallback(bool success);

        protected const string KEY_PLAYER = "Player";
        protected const string KEY_USERNAME = "username";
        protected const string KEY_SCORE = "score";
        
        /// <summary>
        /// Read once when the class initializes and sent as the username for both lookup and
        /// creation, so both requests name the same player.
        /// </summary>
        protected static readonly string SYSTEM_ID = SystemInfo.deviceUniqueIdentifier;
        protected static ScoreoidUser currentUser;

        //variable keys
        public string username { get; set; }
        public string unique_id { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string email { get; set; }
        public int bonus { get; set; }
        public string achievements { get; set; }
        public int gold { get; set; }
        public int money { get; set; }
        public int kills { get; set; }
        public int lives { get; set; }
        public int time_played { get; set; }
        public string unlocked_levels { get; set; }
        public string unlocked_items { get; set; }
        public string inventory { get; set; }
        public string last_level { get; set; }
        public string current_level { get; set; }
        public int current_time { get; set; }
        public int current_bonus { get; set; }
        public int current_kills { get; set; }
        public string current_achievements { get; set; }
        public int current_gold { get; set; }
        public int current_unlocked_levels { get; set; }
        public string current_unlocked_items { get; set; }
        public int current_lives { get; set; }
        public string xp { get; set; }
        public string energy { get; set; }
        public string boost { get; set; }
        public string latitude { get; set; }
        public string longtitude { get; set; }
        public string game_state { get; set; }
        public object platform { get; set; }

        //score keys
        public int rank { get; set; }
        public int best_score { get; set; }

        public string created { get; set; }
        public string updated { get; set; }

        public override string ToString() {
            return "[ScoreoidUser]" + JsonInterface.SerializeObject(this, true);
        }

        public static void CurrentUser(GetUserCallback getUserCallback) {
            // With no callback nothing is requested, since the result would have nowhere to go.
            if (getUserCallback == null)
                return;

            if (currentUser == null) {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param[KEY_USERNAME] = SYSTEM_ID;
                ScoreoidConnector.SendRequest(ScoreoidConnector.URL_PATH + "getPlayer", param, (error, result) => {
                    if (error == null) {
                        Dictionary<string, string> d = null;
                        // A reply that parses as a flat string dictionary is a status object. If
                        // parsing fails, d stays null and the reply is read instead as an array of
                        // player records.
                        try {
                            d = JsonInterface.DeserializeObject<Dictionary<string, string>>(result);
                        } catch {
                            d = null;
                        }                           

                        if (d == null) {
                            // Takes the first array element's Player entry as the user, so the
                            // array must hold at least one element with that key. The user is then
                            // cached for later calls.
                            Dictionary<string, ScoreoidUser>[] players = JsonInterface.DeserializeObject<Dictionary<string, ScoreoidUser>[]>(result);
                            currentUser = players[0][KEY_PLAYER];
                            getUserCallback(Error.NO_ERROR, currentUser);
                        }
                        else if (d.ContainsKey(ScoreoidConnector.KEY_ERROR)) {
                            // An error reply is handled by creating the player. On success,
                            // CurrentUser is called again with the same callback, which sends a
                            // fresh getPlayer request because the cache is still empty at that
                            // point.
                            CreateUser((success) => {
                                if (success) {
                                    CurrentUser(getUserCallback);
                                }
                                else {
                                    getUserCallback(Error.CONNECTION, null);
                                }
                            });
                        }

                        else {

                            // A status object without an error key is reported as a connection
                            // error, passing whatever currentUser holds.
                            getUserCallback(Error.CONNECTION, currentUser);
                        }

                    }
                    else {
                        Debug.Log("Error: " + error + "\nResult: " + result);
                        getUserCallback(Error.CONNECTION, null);
                    }
                });
            }
            else {
                getUserCallback(Error.NO_ERROR, currentUser);
            }
        }

        public static void CreateUser(System.Action<bool> createUserCallback) {
            // With a null callback no request is sent.
            if (createUserCallback != null) {
                Dictionary<string, string> param = new Dictionary<string, string>();
                param[KEY_USERNAME] = SYSTEM_ID;

                ScoreoidConnector.SendRequest(ScoreoidConnector.URL_PATH + "createPlayer", param, (error, result) => {
                    if (error == null) {
                        Dictionary<string, string> d = JsonInterface.DeserializeObject<Dictionary<string, string>>(result);

                        // Only a reply containing the success key counts as created. The three
                        // analytics events record device model, operating system and a new-user
                        // marker before the callback receives true.
                        if (d.ContainsKey(ScoreoidConnector.KEY_SUCCESS)) {

                            GATracking.TrackEvent("System Info", "Device Model", SystemInfo.deviceModel, 1);
                            GATracking.TrackEvent("System Info", "Operating System", SystemInfo.operatingSystem, 1);
                            GATracking.TrackEvent("User", "Type", "New User", 1);

                            createUserCallback(true);
                        }
                        else {
                            createUserCallback(false);
                        }

                        // Returning here keeps the failure call below for transport errors only,
                        // so the callback runs once per reply.
                        return;
                    }
                    createUserCallback(false);
                });
            }
        }

        protected static void SetScore(int level, SetScoreCallback callback) {
            // Without a cached user, the method returns and the callback is never invoked, so
            // CurrentUser must have succeeded first.
            if (currentUser == null)
                return;

            Dictionary<string, string> param = new Dictionary<string, string>();
            param[KEY_USERNAME] = currentUser.username;
            // The level argument is sent as the score value in decimal text.
            param[KEY_SCORE] = level.ToString();

            ScoreoidConnector.SendRequest(ScoreoidConnector.URL_PATH + "createScore", param, (error, result) => {
                bool isSuccess = false;
                if (error == null) {
                    Dictionary<string, string> d = null;
                    // An unparsable reply is treated like one without the success key, giving
                    // false instead of an exception.
                    try {
                        d = JsonInterface.DeserializeObject<Dictionary<string, string>>(result);
                    } catch {
                        d = null;
                    }
                    
                    if (d != null && d.ContainsKey(ScoreoidConnector.KEY_SUCCESS))
                        isSuccess = true;
                }
                else {
                    Debug.Log("Error: " + error + "\nResult: " + result);
                }

                // Receives false for transport errors, unparsable replies and replies lacking the
                // success key.
                callback(isSuccess);
            });
        }

    }

}
