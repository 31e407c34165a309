/*
 * Positions a directional light as the sun for a chosen date, time, time zone and place, and
 * colours the scene to match. Each frame, Update either copies the system clock into the dt*
 * fields or rebuilds the date from them, optionally stepping it forward. It then turns that date
 * into an hour angle and a solar ecliptic longitude, rotates the resulting direction into the
 * local horizontal frame and sets the object's rotation. The sun's altitude then picks the ambient
 * colour, the reflection intensity and the colour of the attached Light. The dt* fields are the
 * shared state: the public setters and the auto-advance both write them, so the next frame's
 * rebuild keeps the time.
 */
using System;
using UnityEngine;

public class SunController : MonoBehaviour
{
    // 環境光の色
    [Header("Environment Light Color")]
    [SerializeField] private Color envDaytime = new Color(0.7f, 0.85f, 0.975f);
    [SerializeField] private Color envTwilight = new Color(0.975f, 0.925f, 0.75f);
    [SerializeField] private Color envSunset = new Color(0.95f, 0.35f, 0.025f);
    [SerializeField] private Color envNight = new Color(0.105f, 0.1f, 0.11f);

    // 太陽の色
    [Header("Sun Light Color")]
    [SerializeField] private Color sunHigh = new Color(1.0f, 0.975f, 0.9f);
    [SerializeField] private Color sunMiddle = new Color(1.0f, 0.775f, 0.1f);
    [SerializeField] private Color sunLow = new Color(1.0f, 0.375f, 0.175f);

    // 太陽の移動
    [Header("Sun Move")]
    [SerializeField][Range(1900, 2099)] private int dtYear = 2025;
    [SerializeField][Range(1, 12)] private int dtMonth = 1;
    [SerializeField][Range(1, 31)] private int dtDay = 1;
    [SerializeField][Range(0, 23)] private int dtHour = 6;
    [SerializeField][Range(0, 59)] private int dtMinute = 0;
    [SerializeField][Range(0, 59)] private int dtSecond = 0;
    [SerializeField][Range(-12, 14)] private int timeZone = 9;

    [Space(10)]
    [SerializeField][Range(-90f, 90f)] private float latitude = 43.1f;
    [SerializeField][Range(-180f, 180f)] private float longitude = 141.4f;
    [SerializeField][Range(-180f, 180f)] private float orientation = 0f;

    // その他
    [Header("Misc")]
    [SerializeField] private bool realTimeSync = false; //リアルタイムで現実時間と同期するか
    [SerializeField] private bool autoTimeAdd = false; //自動で時間を進めるか
    [SerializeField][Range(0.1f, 3600f)] private float speed = 1.0f; //自動で進める時の経過倍率

    /// <summary>
    /// Rebuilt from the dt* fields on every frame unless realTimeSync is on, so assigning it alone
    /// does not last; SetDateTime also writes the fields.
    /// </summary>
    private DateTime dateTime = new(2025, 1, 1, 6, 0, 0); //基本的にはこの変数に入れた時刻を使う（はず）

    /// <summary>
    /// Degrees; used as the Y rotation that turns ecliptic vectors into equatorial ones.
    /// </summary>
    private float axialTilt = 23.439f; //黄道傾斜

    /// <summary>
    /// Time.time of the last auto-advance tick; timeAddFlag stays set until a frame with
    /// autoTimeAdd on consumes it.
    /// </summary>
    private float prevTimeUpdate = 0f;
    private bool timeAddFlag = false;

    // サンプルで最初１回だけ実行される
    void Start()
    {
        // The day is capped to the month's length, so day 31 in February 2025 becomes 28 instead
        // of throwing.
        dateTime = new DateTime(dtYear, dtMonth, Math.Min(dtDay, DateTime.DaysInMonth(dtYear, dtMonth)), dtHour, dtMinute, dtSecond);
    }

    // サンプルでは毎フレーム実行される
    void Update()
    {
        // For example, speed 2 gives a tick every 0.5 s; AutoTimeAdd can set rates outside the
        // inspector's 0.1–3600 range.
        float interval = 1f / speed; //autoTimeAddのときに現在時刻を更新する周期

        float timeDelta = Time.time - prevTimeUpdate; //前回の更新からの経過時間

        if (timeDelta > interval) //必要なら（周期が来ている場合）
        {
            prevTimeUpdate = Time.time; //prevTime更新
            timeAddFlag = true; //時刻を更新すべきフラグ立てる（※サンプルごとにフラグをリセットすると間に合わない（サンプリングと周期が1対1でない限り））
        }

        //現在時刻の取得
        if (realTimeSync) //リアルタイムで現実時間と同期する場合
        {
            dateTime = DateTime.Now;
            ApplyDateTimeToInt(dateTime);
        }
        else //指定時刻の場合
        {
            dateTime = new DateTime(dtYear, dtMonth, Math.Min(dtDay, DateTime.DaysInMonth(dtYear, dtMonth)), dtHour, dtMinute, dtSecond);
            if (autoTimeAdd && timeAddFlag) //自動で時間を進める場合
            {
                // timeDelta was measured before prevTimeUpdate was reset, so one tick adds about
                // speed × interval, roughly one second: speed 2 with 0.52 s elapsed adds
                // round(1.04) = 1 second. Writing the result back to the fields lets the next
                // frame's rebuild start from the advanced time.
                dateTime = dateTime.AddSeconds((int)Mathf.Round(speed * timeDelta)); //経過時間を足す、速さ倍率もかけている
                ApplyDateTimeToInt(dateTime);
                timeAddFlag = false;
            }
        }

        //時角計算

        // グリニッジ恒星時
        double gst = DateTimeToGst(dateTime); // Greenwich Sidereal Time
                                              // 経度は東をプラスとしてそのまま足す。
        float hourAngle = GstToHourAngle(gst, longitude);
        while (hourAngle < 0) { hourAngle += 360f; }

        // 1900年からのユリウス年
        double jc = JCGTimeArgument(dateTime);

        // 太陽の黄緯（ほぼ0）
        double dec = 0; //declination

        // 太陽の黄経
        double asc = 279.0358 + 360.00769 * jc + (1.9159 - 0.00005 * jc) * Math.Sin(Deg2Rad(356.53100 + 359.99100 * jc)) + 0.02f * Math.Sin(Deg2Rad(353.06f + 719.9810181f * jc)); // ecliptic longitude
        // Folds the longitude into [0, 360); for example, 370 becomes 10.
        while (asc < 0) { asc += 360d; }
        while (asc >= 360) { asc -= 360d; }

        // dec is passed as the ecliptic latitude, so the sun is placed on the ecliptic at
        // longitude asc.
        Vector3 sunRot = GeoEclipticToHorizontal((float)dec, (float)asc, hourAngle);
        XYZToHorizontalCoord(sunRot, out float altitude, out float azimuth);
        // The altitude in degrees becomes the X (pitch) angle, and the azimuth plus orientation
        // becomes the Y (yaw) angle of the light.
        float sunY = altitude * Mathf.Rad2Deg;
        float sunX = azimuth * Mathf.Rad2Deg + orientation;

        transform.rotation = Quaternion.Euler(sunY, sunX, 0);

        //光の色・強度変更

        // 環境光の色
        Color envColor = envDaytime;
        // Below −5° the night colour holds. From −5° to 30° it blends; for example, sunY 12.5
        // gives t = 17.5 / 35 = 0.5. At 30° and above the daytime colour stays.
        if (sunY < -5)
        {
            envColor = envNight;
        }
        else if (sunY < 30)
        {
            envColor = Color.Lerp(envNight, envDaytime, (sunY + 5) / 35);
        }

        // 太陽光の色
        Color light1Color = sunHigh;
        // Bands blend from black through sunLow and sunMiddle to sunHigh between 0° and 30°; for
        // example, sunY 10 lands halfway between sunLow and sunMiddle. Below 0 the light is black,
        // and from 30 upward it stays sunHigh.
        if (sunY < 0)
        {
            // 日没後
            light1Color = Color.black;
        }
        else if (sunY < 5)
        {
            // 太陽出現～黒橙
            light1Color = Color.Lerp(Color.black, sunLow, sunY / 5);
        }
        else if (sunY < 15)
        {
            // 黒橙～赤橙
            light1Color = Color.Lerp(sunLow, sunMiddle, (sunY - 5) / 10);
        }
        else if (sunY < 30)
        {
            // 茜色～白
            light1Color = Color.Lerp(sunMiddle, sunHigh, (sunY - 15) / 15);
        }

        //反射強度
        float reflectionIntensity = Util.ClampFloat(sunY / 30);

        //環境光
        RenderSettings.ambientLight = envColor;
        //スカイボックスの反射強度
        RenderSettings.reflectionIntensity = reflectionIntensity;
        //太陽光
        GetComponent<Light>().color = light1Color;
    }

    // DateTimeをグリニッジ恒星時に変換
    private double DateTimeToGst(DateTime dt)
    {
        // UTC時間でないと×
        dt = dt.AddHours(-timeZone);

        // GST,sgst = グリニッジ恒星時
        int correctionYear = dt.Year; //correct=訂正する
        int correctionMonth = dt.Month;
        // timeZone hours are subtracted first, so with timeZone 9 a local 06:00 becomes 21:00 UTC
        // of the previous day. January and February then count as months 13 and 14 of the year
        // before; February 2025 is handled as month 14 of 2024.
        if (dt.Month < 3) //1-2月は前年の13-14月として扱う
        {
            correctionMonth += 12; //12を足して13-14月にする
            correctionYear--; //年を1引く
        }

        // Whole-day terms use float Floor, and the time of day is added as fractions of a day.
        double julian = Mathf.Floor(365.25f * correctionYear) + Mathf.Floor(correctionYear / 400f) - Mathf.Floor(correctionYear / 100f) + Mathf.Floor(30.59f * (correctionMonth - 2)) + dt.Day + 1721088.5
            + (dt.Hour / 24d) + dt.Minute / 1440d + (dt.Second + dt.Millisecond / 1000d) / 86400d - 2440000.5; //ユリウス日から2440000.5を引いた値
        // The result is in hours and is not reduced to 0–24; GstToHourAngle takes it modulo 24.
        return 24d * (0.671262 + 1.0027379094 * julian); // universal time to Greenwich sidereal time
    }

    // GST、東西経度（東を+）から時角を求める
    private float GstToHourAngle(double gst, float longitude)
    {
        //これでHMS（hour-minute-second）っぽいものを求められるらしい。
        double lst = gst + longitude / 15.0; // local sidereal time
        // Longitude is converted at 15° per hour. The loop makes lst non-negative, so the % 24
        // below stays within 0–24.
        while (lst < 0) { lst += 24; }
        int hour = (int)Mathf.Floor((float)(lst % 24f)); //時
        int minute = (int)Mathf.Floor((float)((lst % 24 - hour) * 60)); //分
        // Splitting into hour, minute and whole second drops fractions of a second. For example,
        // lst 6.5 gives 6 h 30 min 0 s and an hour angle of (6 + 30/60) × 15 = 97.5°.
        float second = Mathf.Floor((float)((lst % 24 - (hour + minute / 60d)) * 3600)); //秒
        float hourAngle = (hour + (minute + second / 60f) / 60) * 15;
        return hourAngle;
    }

    // 日時から1900年を起点とするユリウス年を求める
    private double JCGTimeArgument(DateTime dt)
    {
        // UTC時間でないと×
        dt = dt.AddHours(-timeZone);

        // The fractional part is zero only when the year is a multiple of 4: 2024 gives 31 and
        // 2025 gives 31.25.
        double cen100 = ((dt.Year - 1900) / 4d); // 1900年からの年数を4で割る
        double start_4d = Math.Floor(1461d * cen100); // 4年は1461日

        double correctMon = Math.Floor((dt.Month + 7) / 10d); // 1・2月は0、3月以降は1
        double correctDay = Math.Floor(1 - (cen100 % 1)); // correctDay == 1 => 4で割り切れる年（閏年）
        // For example, March gives floor(7.4 × 0.44) = 3.
        double monyearDays = Math.Floor((4.4 + dt.Month) * 0.44);
        // This sums whole days from the start of the count; the time of day is added next as a
        // fraction of a day.
        double cen100_day = start_4d + (31d * (dt.Month) + dt.Day) + (correctMon - 1d) * correctDay - correctMon * monyearDays - 27424d;
        double input_time = (dt.Hour / 24d) + dt.Minute / 1440d + (dt.Second + dt.Millisecond / 1000d) / 86400d;

        double jcg = (cen100_day + input_time) / 365.25d; //計算結果がユリウス年。 幾つかの定数が近似込みだが小さいから気にしなくて良い。

        return (jcg + (jcg * 0.0317d + 1.43) * 0.000001d);
    }

    // 座標変換
    private Vector3 GeoEclipticToHorizontal(float lat, float lon, float hourAngle)
    {
        // 座標の取得
        Vector3 geo = GeoEcCoordToXYZ(lat * Mathf.Deg2Rad, lon * Mathf.Deg2Rad);
        // Rotating by the axial tilt about Y turns the ecliptic vector into an equatorial one.
        Vector3 geoEc = Quaternion.Euler(0, -axialTilt, 0) * geo;

        // 座標変換
        Quaternion rot = Quaternion.Euler(-latitude, 0, 0) // 地球の緯度
                         * Quaternion.Euler(0, 0, hourAngle) // 天球の時角
                         ;
        // Unity composes right to left here: the vector is first turned by the hour angle about Z,
        // then by minus the observer's latitude about X.
        Vector3 azimuth = rot * geoEc;

        return azimuth.normalized;
    }

    /// <summary>
    /// Gives equatorial declination and right ascension in degrees from ecliptic latitude and
    /// longitude; hourAngle is not read. Atan plus the sign of y picks the quadrant, and y == 0 is
    /// handled separately so nothing is divided by zero.
    /// </summary>
    private void GeoEclipticToEquatorial(in float lat, in float lon, in float hourAngle, out float dec, out float asc)
    {
        // 座標の取得
        Vector3 geo = GeoEcCoordToXYZ(lat * Mathf.Deg2Rad, lon * Mathf.Deg2Rad);
        Vector3 geoEc = Quaternion.Euler(0, -axialTilt, 0) * geo;

        dec = Mathf.Asin(geoEc.z);
        if (geoEc.y == 0) { if (geoEc.x >= 0) { asc = 90 * Mathf.Deg2Rad; } else { asc = 270 * Mathf.Deg2Rad; } }
        else { asc = Mathf.Atan(geoEc.x / geoEc.y); if (geoEc.y < 0) { asc += 180 * Mathf.Deg2Rad; } }
        while (asc < 0) { asc += 360 * Mathf.Deg2Rad; }
        while (asc >= 360 * Mathf.Deg2Rad) { asc -= 360 * Mathf.Deg2Rad; }
        dec *= Mathf.Rad2Deg;
        asc *= Mathf.Rad2Deg;
    }

    // 座標変換ユーティリティ
    private Vector3 GeoEcCoordToXYZ(float lat, float lon)
    {
        Vector3 xyz;
        // Builds a unit vector with Z toward the ecliptic pole and longitude measured from +Y
        // toward +X.
        xyz.x = Mathf.Sin(lon) * Mathf.Cos(lat);
        xyz.y = Mathf.Cos(lon) * Mathf.Cos(lat);
        xyz.z = Mathf.Sin(lat);
        return xyz.normalized;
    }
    private void XYZToHorizontalCoord(in Vector3 xyz, out float alt, out float azi)
    {
        // Y is the up axis, so asin(y) is the altitude in radians.
        alt = Mathf.Asin(xyz.y);
        if (xyz.z == 0) { if (xyz.x >= 0) { azi = 90 * Mathf.Deg2Rad; } else { azi = 270 * Mathf.Deg2Rad; } }
        else { azi = Mathf.Atan(xyz.x / xyz.z); if (xyz.z < 0) { azi += 180 * Mathf.Deg2Rad; } }
        // After the quadrant fix, the azimuth is turned by 180° and wrapped into [−π, π). A vector
        // along +Z gives 0 + π, which wraps to −π.
        azi += 180 * Mathf.Deg2Rad;
        while (azi < -180 * Mathf.Deg2Rad) { azi += 360 * Mathf.Deg2Rad; }
        while (azi >= 180 * Mathf.Deg2Rad) { azi -= 360 * Mathf.Deg2Rad; }
    }

    // 単位変換など
    private double Deg2Rad(double deg) { return (deg / 180d * Math.PI); }
    /// <summary>
    /// Both helpers work in double precision; Update uses Deg2Rad for the solar longitude terms.
    /// </summary>
    private double Rad2Deg(double rad) { return (rad / Math.PI * 180d); }

    // 日時dtyyMMddHHmmssを数値でも操作可能に（地味に面倒臭かった）
    private void ApplyDateTimeToInt(DateTime dt)
    {
        // Copies the date back into the inspector fields so that Update's per-frame rebuild keeps
        // it.
        dtYear = dt.Year;
        dtMonth = dt.Month;
        dtDay = dt.Day;
        dtHour = dt.Hour;
        dtMinute = dt.Minute;
        dtSecond = dt.Second;
    }

    // リアルタイムと同期するか
    public void DateTimeSyncToReal(bool state)
    {
        // While this is on, Update overwrites the dt* fields with the system clock every frame.
        realTimeSync = state;
    }

    // 時間を自動で進めるかどうか
    public void AutoTimeAdd(bool state, float rate)
    {
        // rate becomes speed. A rate of 0 makes the tick interval infinite, so no tick ever fires.
        autoTimeAdd = state;
        speed = rate;
    }

    // 設定などを変化させる関数たち
    public DateTime GetDateTime()
    {
        // Returns the date computed by the latest Update, or the one set since then.
        return dateTime;
    }
    public void SetDateTime(DateTime dt)
    {
        ApplyDateTimeToInt(dt);
        dateTime = dt;
    }

    public Vector3 GetGeoLocation()
    {
        // Packs latitude, longitude and orientation into x, y and z.
        return new Vector3(latitude, longitude, orientation);
    }
    public void SetGeoLocation(float lat, float lon, float ori)
    {
        latitude = Mathf.Clamp(lat, -90f, 90f);
        longitude = Mathf.Clamp(lon, -180f, 180f);
        // orientation is clamped to ±360° here, wider than the inspector's ±180° slider.
        orientation = Mathf.Clamp(ori, -360f, 360f);
    }
}
