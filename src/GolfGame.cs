/*
 * Keeps one player's state for a hole of a betting golf game: where the ball lies, the random
 * result of each shot, and the player's ante and bets. NewHole and PlaceBall put the ball at the
 * tee. SwingClubResult rolls 1..100 against hole-out and green chances that fall with distance,
 * then SetLie classifies the landing spot as cup, green, fairway or rough and fills the display
 * strings. The betting methods take credits through PlayerManager and add to the pot. Publish then
 * pushes the state to the room through PhotonManager, which copies these fields into the player's
 * custom properties.
 */
using System.Globalization;
using UnityEngine;

public class GolfGame : MonoBehaviour
{
    /// <summary>
    /// The player's last betting move, published by name; ActionPendingIfAble resets it only for
    /// players who neither folded nor went all in.
    /// </summary>
    public enum BetActions
    {
        PENDING,
        ANTE,
        READY,
        CHECK,
        CALL,
        RAISE,
        ALLIN,
        FOLD
    }

    // _CurrentOutcome values: the lie the last shot left the ball in.
    public const int OUTCOME_TEE = 0;
    public const int OUTCOME_FAIRWAY = 1;
    public const int OUTCOME_ROUGH = 2;
    public const int OUTCOME_GREEN = 3;
    public const int OUTCOME_CUP = 4;

    // Course distances are in yards (one world unit is one yard).
    public const float GreenRadius = 20f;
    public const float FairwayHalfWidth = 20f;
    public const float DriveReach = 270f;
    public const float ClubReach = 240f;

    public BetActions _CurrentAction = BetActions.PENDING;
    public int _CurrentShot = 1;
    public int _CurrentOutcome = OUTCOME_TEE;
    public int _CurrentRoll;
    /// <summary>
    /// Pot total as this player adds to it; Bet sends it to the room.
    /// </summary>
    public int _CurrentPot;
    public int _RequiredBet;
    public int _CurrentBet;
    /// <summary>
    /// What is left to match: _RequiredBet minus _CurrentBet, never below zero.
    /// </summary>
    public int _OwedBet;
    public bool _IsAllIn;
    public bool _IsOnGreen;
    public bool _IsAntePaid;
    public bool _IsInHole;
    public string _CurrentMeasure = "yards";
    /// <summary>
    /// Rounded distance to the pin in the unit _CurrentMeasure names: feet on the green, yards
    /// elsewhere.
    /// </summary>
    public string _CurrentRemaining = string.Empty;
    public string _CurrentPosition = "Tee";
    /// <summary>
    /// A percent as text, "100" on the green.
    /// </summary>
    public string _GreenChance = string.Empty;
    public Vector3 _BallPosition;
    public Vector3 _LandingPosition;

    private static GolfGame instance;

    public static GolfGame Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<GolfGame>();
            }
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
    }

    public void NewHole()
    {
        // The hole is loaded first so _HoleData belongs to the new hole before the ball goes to
        // its tee; the bet fields reset, but _CurrentPot and _CurrentAction carry over.
        HoleManager.Instance.LoadHole(false);
        _CurrentShot = 1;
        _CurrentRoll = 0;
        _CurrentBet = 0;
        _RequiredBet = 0;
        _OwedBet = 0;
        _IsAllIn = false;
        _IsAntePaid = false;
        PlaceBall(HoleManager.Instance._HoleData.tee, true);
        Debug.Log("NewHole: hole " + HoleManager.Instance._Hole["hole"] + ", " + _CurrentRemaining + " " + _CurrentMeasure + " to the cup");
    }

    /// <summary>Puts the ball at a position of the current hole (for the next shot) and works out its lie.</summary>
    public void PlaceBall(Vector3 position, bool atTee)
    {
        // Loads the current hole if HoleManager has none yet, so _HoleData is there for SetLie.
        if (!HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            HoleManager.Instance.LoadHole(false);
        }
        _BallPosition = position;
        _LandingPosition = position;
        SetLie(HoleManager.Instance._HoleData, position);
        // SetLie would call the tee fairway or rough, so atTee overrides the lie and the next shot
        // counts as from the tee.
        if (atTee)
        {
            _CurrentOutcome = OUTCOME_TEE;
            _CurrentPosition = "Tee";
        }
    }

    /// <summary>
    /// Plays the shot from where the ball lies: a roll of 1..100 against the chance of dropping in and of
    /// reaching the green (both better nearer the cup) decides where it lands.
    /// </summary>
    public void SwingClubResult()
    {
        // Once SetLie finds the ball in the cup, further swings do nothing and the shot count
        // stays.
        if (_IsInHole)
        {
            Debug.Log("SwingClubResult: the ball is already in the cup");
            return;
        }
        if (!HoleManager.Instance._Hole.ContainsKey("hole"))
        {
            HoleManager.Instance.LoadHole(false);
        }
        CourseManager.HoleData hole = HoleManager.Instance._HoleData;
        // Flat distance in yards from ball to pin picks the branch below; from the rough, the
        // green and hole-out chances play 30 yards longer.
        float distance = CourseManager.FlatDistance(_BallPosition, hole.pin);
        bool rough = _CurrentOutcome == OUTCOME_ROUGH;
        // Random.Range with ints excludes the upper bound, so the roll is 1..100 and a chance of p
        // percent succeeds when roll <= p.
        _CurrentRoll = Random.Range(1, 101);

        Vector3 landing;
        // Within 20 yards the shot is a putt, measured in feet as distance times 3. A miss stops 1
        // to 2 + feet/4 feet from the pin in a random direction: from 10 yards (30 feet) that is 1
        // to 9.5 feet, about 0.33 to 3.2 yards.
        if (distance <= GreenRadius)
        {
            float feet = distance * 3f;
            landing = _CurrentRoll <= PuttChance(feet) ? hole.pin : AroundPin(hole, Random.Range(1f, 2f + feet * 0.25f) / 3f);
        }
        else if (_CurrentRoll <= HoleOutChance(distance, rough))
        {
            // A hole-out from off the green. Its chance is the green chance scaled by 0.25 times
            // e^(-yards/25), about 0.4 percent from 100 yards on the fairway.
            landing = hole.pin;
        }
        else if (_CurrentRoll <= GreenChance(distance, rough))
        {
            // Hole-out chance never exceeds the green chance, so this branch takes rolls between
            // the two. The ball lands 2 to 8 + distance/5 feet from the pin, capped at 59 feet to
            // stay inside the 60-foot green radius: from 150 yards that is 2 to 38 feet.
            float feet = Mathf.Min(Random.Range(2f, 8f + distance * 0.2f), GreenRadius * 3f - 1f);
            landing = AroundPin(hole, feet / 3f);
        }
        else
        {
            // A miss short of the green, with a reach of 270 yards on the first shot and 240
            // afterwards. From farther than reach + 20, the ball advances 80 to 100 percent of the
            // reach: a 400-yard tee shot leaves 130 to 184. Nearer, it stops 23 to 30 + 15 percent
            // of the distance out. Either way it stays at least 23 yards out, off the green.
            float reach = _CurrentShot == 1 ? DriveReach : ClubReach;
            float remaining = distance > reach + GreenRadius
                ? distance - reach * Random.Range(0.8f, 1f)
                : Random.Range(GreenRadius + 3f, GreenRadius + 10f + distance * 0.15f);
            remaining = Mathf.Max(remaining, GreenRadius + 3f);
            Vector3 back = CourseManager.FlatDirection(hole.pin, _BallPosition);
            Vector3 side = new Vector3(back.z, 0f, -back.x);
            // The landing sits on the pin-to-ball line at that distance, pushed up to 30 yards to
            // either side, so SetLie may call it rough.
            landing = hole.pin + back * remaining + side * Random.Range(-30f, 30f);
            // Height is blended from tee to pin by how far along the tee-to-pin distance the ball
            // has come; Max(1, ...) keeps the divisor at least 1 when tee and pin coincide.
            float progress = Mathf.Clamp01(1f - remaining / Mathf.Max(1f, CourseManager.FlatDistance(hole.tee, hole.pin)));
            landing.y = Mathf.Lerp(hole.tee.y, hole.pin.y, progress);
        }

        _LandingPosition = landing;
        _BallPosition = landing;
        // The shot is counted after the lie is set, so the log line shows the shot just played.
        SetLie(hole, landing);
        Debug.Log("SwingClubResult: shot " + _CurrentShot + " from " + Mathf.RoundToInt(distance) + " yards, roll " + _CurrentRoll + ": " + _CurrentPosition + ", " + _CurrentRemaining + " " + _CurrentMeasure);
        _CurrentShot++;
    }

    private void SetLie(CourseManager.HoleData hole, Vector3 position)
    {
        float distance = CourseManager.FlatDistance(position, hole.pin);
        // Within 0.05 yards of the pin, under 2 inches, the ball counts as in the cup.
        _IsInHole = distance < 0.05f;
        _IsOnGreen = distance <= GreenRadius;
        if (_IsOnGreen)
        {
            _CurrentOutcome = _IsInHole ? OUTCOME_CUP : OUTCOME_GREEN;
            _CurrentPosition = _IsInHole ? "In the Cup" : "Green";
            _CurrentMeasure = "feet";
            _CurrentRemaining = Mathf.RoundToInt(distance * 3f).ToString();
            _GreenChance = "100";
            return;
        }
        Vector3 axis = CourseManager.FlatDirection(hole.tee, hole.pin);
        // lateral is the perpendicular distance from the tee-pin line, the 2D cross product with
        // the unit axis; more than 20 yards off the line is rough.
        float lateral = Mathf.Abs((position.x - hole.tee.x) * axis.z - (position.z - hole.tee.z) * axis.x);
        bool rough = lateral > FairwayHalfWidth;
        _CurrentOutcome = rough ? OUTCOME_ROUGH : OUTCOME_FAIRWAY;
        _CurrentPosition = rough ? "Rough" : "Fairway";
        _CurrentMeasure = "yards";
        _CurrentRemaining = Mathf.RoundToInt(distance).ToString();
        // Invariant culture with up to two decimals: 100 yards on the fairway gives "91.73".
        _GreenChance = GreenChance(distance, rough).ToString("0.##", CultureInfo.InvariantCulture);
    }

    private static Vector3 AroundPin(CourseManager.HoleData hole, float yards)
    {
        float angle = Random.Range(0f, 2f * Mathf.PI);
        return hole.pin + new Vector3(Mathf.Cos(angle), 0f, Mathf.Sin(angle)) * yards;
    }

    /// <summary>Percent chance of reaching the green from a distance in yards; the rough plays 30 yards longer.</summary>
    private static float GreenChance(float yards, bool rough)
    {
        float effective = yards + (rough ? 30f : 0f);
        // A logistic curve in effective yards: 47.5 percent at 200, near 95 close in, and about
        // 8.4 at 270.
        return 95f / (1f + (float)System.Math.Exp((effective - 200f) / 30f));
    }

    private static float HoleOutChance(float yards, bool rough)
    {
        return GreenChance(yards, rough) * 0.25f * (float)System.Math.Exp(-yards / 25f);
    }

    private static float PuttChance(float feet)
    {
        // 98 percent at 1 foot or nearer, falling by a factor of e every 12 feet: about 36 percent
        // at 13 feet.
        return Mathf.Min(98f, 98f * (float)System.Math.Exp(-(feet - 1f) / 12f));
    }

    public void PayAnte()
    {
        // Only one ante per hole; NewHole clears _IsAntePaid.
        if (_IsAntePaid)
        {
            return;
        }
        if (!HoleManager.Instance._Hole.ContainsKey("ante"))
        {
            HoleManager.Instance.LoadHole(false);
        }
        // The ante is taken from the bank without going into _CurrentBet or the pot.
        int ante = HoleManager.Instance._Hole["ante"];
        PlayerManager.Instance.AdjustBank(-ante);
        _IsAntePaid = true;
        _CurrentAction = BetActions.ANTE;
        Debug.Log("PayAnte: paid " + ante);
        Publish();
    }

    public void SetRequiredBet(int requiredBet)
    {
        _RequiredBet = requiredBet;
        // A required bet of 100 against 150 already bet owes 0.
        _OwedBet = Mathf.Max(0, _RequiredBet - _CurrentBet);
    }

    public void SetCall()
    {
        // An all-in player stays all in, and owing nothing is a check.
        if (_IsAllIn)
        {
            _CurrentAction = BetActions.ALLIN;
        }
        else if (_OwedBet == 0)
        {
            _CurrentAction = BetActions.CHECK;
        }
        else
        {
            int bank = WalletManager.Instance.GetCreditsBalance();
            // Pays what is owed or the whole balance, whichever is smaller, and paying the whole
            // balance counts as all in. Owing 50 with 30 in the wallet bets 30 and goes all in.
            int amount = Mathf.Min(_OwedBet, bank);
            Bet(amount);
            _IsAllIn = amount == bank;
            _CurrentAction = _IsAllIn ? BetActions.ALLIN : BetActions.CALL;
        }
        Debug.Log("SetCall: " + _CurrentAction + ", bet " + _CurrentBet);
        Publish();
    }

    public void BetAllIn()
    {
        int bank = WalletManager.Instance.GetCreditsBalance();
        // With an empty wallet no bet is placed, but the player is still marked all in.
        if (bank > 0)
        {
            Bet(bank);
        }
        _IsAllIn = true;
        _CurrentAction = BetActions.ALLIN;
        Debug.Log("BetAllIn: bet " + _CurrentBet);
        Publish();
    }

    /// <summary>Raises by the ante over the required bet (all in when the bank can't cover it) and sets the room's required bet.</summary>
    public void BetRaiseAdjust()
    {
        int ante = HoleManager.Instance._Hole.ContainsKey("ante") ? HoleManager.Instance._Hole["ante"] : 0;
        int bank = WalletManager.Instance.GetCreditsBalance();
        // The raise is what is owed plus the hole's ante (at least 1), capped by the balance.
        // Owing 20 with an ante of 10 and 500 in the wallet bets 30.
        int amount = Mathf.Min(_OwedBet + Mathf.Max(1, ante), bank);
        Bet(amount);
        _IsAllIn = amount == bank;
        _CurrentAction = _IsAllIn ? BetActions.ALLIN : BetActions.RAISE;
        // The required bet rises to this player's total when that is higher and is sent to the
        // room as _RequiredBet.
        _RequiredBet = Mathf.Max(_RequiredBet, _CurrentBet);
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance.UpdateCustomRoomBet(_RequiredBet);
        }
        Debug.Log("BetRaiseAdjust: " + _CurrentAction + ", bet " + _CurrentBet);
        Publish();
    }

    public void BetFold()
    {
        _CurrentAction = BetActions.FOLD;
        Debug.Log("BetFold");
        Publish();
    }

    public void ReportShot()
    {
        Debug.Log("ReportShot: shot " + _CurrentShot + ", " + _CurrentPosition + ", " + _CurrentRemaining + " " + _CurrentMeasure + ", green chance " + _GreenChance);
        Publish();
    }

    public void ActionReady()
    {
        _CurrentAction = BetActions.READY;
        Publish();
    }

    public void ActionPendingIfAble()
    {
        // Folded and all-in players keep their action.
        if (_CurrentAction != BetActions.FOLD && !_IsAllIn)
        {
            _CurrentAction = BetActions.PENDING;
            Publish();
        }
    }

    private void Bet(int amount)
    {
        PlayerManager.Instance.AdjustBank(-amount);
        _CurrentBet += amount;
        // _OwedBet is recomputed after every bet, and the pot goes to the room whenever it
        // changes.
        _OwedBet = Mathf.Max(0, _RequiredBet - _CurrentBet);
        _CurrentPot += amount;
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance.UpdateCustomRoomPot(_CurrentPot);
        }
    }

    private void Publish()
    {
        // Without a PhotonManager, changes stay local.
        if (PhotonManager.Instance != null)
        {
            PhotonManager.Instance.UpdateCustomPlayer();
        }
    }

    public string StringToNumWithCommas(string number)
    {
        long whole;
        // Whole numbers get invariant thousands separators, so "1234567" becomes "1,234,567";
        // anything else, such as "12.5" or text, comes back unchanged.
        if (long.TryParse(number, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
        {
            return whole.ToString("N0", CultureInfo.InvariantCulture);
        }
        return number;
    }
}
