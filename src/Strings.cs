/*
 * Maps integer text keys to English and Russian UI strings and returns the one that matches the
 * device's system language. The public key fields are read once, when the static dictionaries are
 * built, so each table stores the values the keys had at that moment. Get picks the table from
 * Application.systemLanguage. It falls back to English for a single key when the language or that
 * key is missing, and returns an empty string if English lacks the key too.
 */
using System.Collections.Generic;
using UnityEngine;

public class Strings
{
    /// <summary>
    /// Every key must be distinct. The collection initializers below add entries one by one, so two
    /// fields sharing a value would make the type initializer throw. The fields are writable, but
    /// reassigning one later does not change the dictionaries, which already hold the old number.
    /// </summary>
    public static int Cancel = 1;
    public static int Play = 2;
    public static int Continue = 3;

    public static int TutorialTitle1 = 4;
    public static int TutorialDescription1 = 5;
    public static int TutorialTitle2 = 6;
    public static int TutorialDescription2 = 7;
    public static int TutorialTitle3 = 8;
    public static int TutorialDescription3 = 9;
    public static int TutorialTitle4 = 10;
    public static int TutorialDescription4 = 11;
    public static int TutorialTitle11 = 12;
    public static int TutorialDescription11 = 13;

    public static int LevelCompleted = 14;
    public static int Paused = 15;
    public static int Level = 16;
    public static int Moves = 17;
    public static int MovesParental = 18;

    public static int Campaing = 19;
    public static int InglenookSidings = 20;
    public static int Timesaver = 21;
    public static int CampaingDescription = 22;
    public static int ClassicPuzzleDescription = 23;
    public static int NewRecord = 24;
    public static int Record = 25;
    public static int YourTime = 26;

    public static int IngenookSidingsTutorial = 27;
    public static int Easy = 28;
    public static int Normal = 29;
    public static int Hard = 30;
    public static int VeryHard = 31;
    public static int MarketDescription = 32;
    public static int Rate = 33;

    /// <summary>
    /// InglenookSidings, Timesaver and Inglenook have no Russian entry, so on a Russian system Get
    /// returns their English text.
    /// </summary>
    public static int Inglenook = 34;
    public static int TryBeatRecord = 35;


    /// <summary>
    /// The English table is the fallback for every language and for every key missing elsewhere. A
    /// key added above therefore needs an entry here, or Get returns an empty string for it.
    /// </summary>
    static Dictionary<int, string> _enDictionary = new Dictionary<int, string>
    {
        {Cancel, "Cancel"},
        {Play, "Play"},
        {Continue, "Continue"},

        {TutorialTitle1, "Basics"},
        {TutorialTitle2, "Switches"},
        {TutorialTitle3, "Cars and wagons"},
        {TutorialTitle4, "More complexity"},
        {TutorialTitle11, "More locomotives"},
        {TutorialDescription1, "Train driving is quite simple! To move forward - pull the toggle up, and to move backward - pull the toggle down. Release you finger to stop the train. Try to reach platform with loco icon on it!"},
        {TutorialDescription2, "Sometimes you have to guide you train from one track to another. We have railroad switches for that. Just tap on switch to change tracks. In this level switch the track and reach the platform!"},
        {TutorialDescription3, "Locomotive can haul cars and wagons. Just move the loco closer to car, to couple it. To decouple - stop the train and tap on connection icon. In this level - connect the car and haul it to platform!"},
        {TutorialDescription4, "There are multiple targets in this level. To complete it - haul wagons to corresponding platforms."},
        {TutorialDescription11, "You can control multiple locomotives in this level. To switch control between locomotives tap on it"},

        {LevelCompleted, "Level completed!"},
        {Paused, "PAUSE"},
        {Level, "Level"},
        {Moves, "Moves:"},
        {MovesParental, "Moves"},

        {Campaing, "Campaing"},
        {InglenookSidings, "Inglenook Sidings"},
        {Inglenook, "Inglenook"},
        {Timesaver, "Timesaver"},
        {CampaingDescription, "Puzzles from easy to hard"},
        {ClassicPuzzleDescription, "Classic puzzle"},
        {NewRecord, "New record!"},
        {Record, "Record"},
        {YourTime, "Your Time"},
        {IngenookSidingsTutorial, "Ingenook Sidings - is a classic railroad puzzle. The initial wagons points and the goal are random, so it can be a lot of variants of the puzzle."},
        {Easy, "easy"},
        {Normal, "normal"},
        {Hard, "hard"},
        {VeryHard, "very hard"},

        {MarketDescription, "Please, rate us in Google Play!"},
        {Rate, "Rate"},

        {TryBeatRecord, "Try to beat record"},

    };

    /// <summary>
    /// The Russian table may omit keys, since Get then uses the English entry for that key alone.
    /// </summary>
    static Dictionary<int, string> _ruDictionary = new Dictionary<int, string>
    {
        {Cancel, "Отмена"},
        {Play, "Играть"},
        {Continue, "Продолжить"},

        {TutorialTitle1, "Основы"},
        {TutorialTitle2, "Стрелки"},
        {TutorialTitle3, "Вагоны"},
        {TutorialTitle4, "Чем дальше - тем сложнее"},
        {TutorialTitle11, "Больше локомотивов!"},

        {TutorialDescription1, "В нашей игре нужно управлять локомотивом. Это очень просто! Чтобы поехать вперед переместите рычаг вверх, а чтобы поехать назад - вниз. Отпустите рычаг чтобы локомотив остановился. Попробуйте доехать до платформы с изображением локомотива!"},
        {TutorialDescription2, "Часто локомотиву нужно переходить с одного пути на другой. В этом нам помогут стрелки. Чтоы перевести стрелку просто нажмите на нее! В этом уровне переведите стрелку и доберитесь до платформы с изображением локомотива!"},
        {TutorialDescription3, "Наш локомотив может перемещать вагоны. Вагоны прицепляются автоматически, когда вы подъезжаете к ним. Чтобы отцепить вагон, остановите состав и нажмите на появившийся значок сцепки. В этом уровне прицепите вагон и подвезите его к соответствующей платформе!"},
        {TutorialDescription4, "В этом уровне несколько задач. Чтобы пройти его - подвезите каждый вагон к соответствующей платформе."},
        {TutorialDescription11, "В одном уровне может быть несолько локомотивов. Вы можете управлять ими всеми! Для того чтобы переключиться на нужный локомотив, просто нажмите на него! Попробуйте решить облегченную классическую задачу \"Cлучай на одноколейке\""},

        {LevelCompleted, "Уровень завершен!"},
        {Paused, "ПАУЗА"},
        {Level, "Уровень"},
        {Moves, "Ходы:"},
        {MovesParental, "Ходов"},

        {Campaing, "Кампания"},
        {CampaingDescription, "Уровни от простого к сложному"},
        {ClassicPuzzleDescription, "Классическая головоломка"},
        {NewRecord, "Новый рекорд!"},
        {Record, "Рекорд"},
        {YourTime, "Ваше время"},
        {IngenookSidingsTutorial, "В головоломке Ingenook Sidings необходимо сформировать состав на вытяжном пути. Расположение стартовых вагонов и вагонов состава - случайное. Таким образом, головоломка имеет несколько тысяч вариантов."},
        {Easy, "легко"},
        {Normal, "средне"},
        {Hard, "сложно"},
        {VeryHard, "очень сложно"},

        {MarketDescription, "Пожалуйста, оцените приложение в магазине,это поможет развитию проекта!"},
        {Rate, "Оценить"},

        {TryBeatRecord, "Попробуйте побить рекорд"},
    };

    /// <summary>
    /// Locale names are lower-case SystemLanguage names, the form Get builds. Adding a language
    /// means adding its table under that name, such as "german" for SystemLanguage.German.
    /// </summary>
    static Dictionary<string, Dictionary<int, string>> _locales = new Dictionary<string, Dictionary<int, string>>
    {
        {"english", _enDictionary},
        {"russian", _ruDictionary},
    };

    /// <summary>
    /// Looks up the text for a key in the current system language. On a Russian system, Get(Play)
    /// finds "russian" and key 2 and returns the Russian word. Get(Timesaver) finds no key 21 in
    /// the Russian table and returns "Timesaver". On a French system "french" is not a locale, so
    /// English is used.
    /// </summary>
    public static string Get(int key)
    {
        // Enum names such as Russian become "russian" to match the locale keys, and the language
        // is read again on each call rather than cached.
        string lang = Application.systemLanguage.ToString().ToLower();

        // The switch to English happens when either the language or this key is absent, so a
        // partly translated table still shows English text for its gaps.
        if (!_locales.ContainsKey(lang) || !_locales[lang].ContainsKey(key))
        {
            lang = "english";
        }

        // A key in neither table, such as 99, yields an empty string instead of throwing
        // KeyNotFoundException.
        if (!_locales[lang].ContainsKey(key))
        {
            return "";
        }

        return _locales[lang][key];
    }
}
