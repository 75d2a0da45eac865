/*
 * Holds the game's localized texts in memory and answers lookups by string ID in the current
 * language. Every public method calls Init lazily; Init reads the saved language code from
 * PlayerPrefs, using the device language when none is saved or the code is unknown, then fills a
 * flat table of entries. GetText searches the current language, then English, and otherwise
 * returns the ID itself. SetLanguage saves a short code that Init maps back, so the codes in both
 * switches must stay in step.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Localization
{
    public class CStringManager : Singleton<CStringManager>
    {
        /// <summary>
        /// Each member has a save code in SetLanguage, a case in Init's switch and a block of
        /// entries in the table; a new language needs all three.
        /// </summary>
        public enum Lng
        {
            English,
            French,
            German,
            Italian,
            Spanish,
            Portuguese,
            Russian,
            Chinese
        }

        /// <summary>
        /// Set only at the end of Init, after the table is built; every public method checks it
        /// before using m_Strings or m_CurrentLanguage.
        /// </summary>
        private bool m_IsInitialized;

        // the list holding all the strings
        private List<CLocalizedString> m_Strings;
        /// <summary>
        /// The language GetText searches first; set by Init from the saved preference and by
        /// SetLanguage.
        /// </summary>
        private Lng m_CurrentLanguage;

        /// <summary>
        /// Runs Init on first use, so even the first call reflects the saved preference or the
        /// device language.
        /// </summary>
        public Lng GetLanguage()
        {
            if (!m_IsInitialized)
            {
                Init();
            }
            return m_CurrentLanguage;
        }

        /// <summary>
        /// Scans the whole table linearly, first for the current language and then for English, and
        /// the first match wins, so a duplicate ID added later for the same language is never
        /// returned. For example, with French current, STR_TUTO_ZEBRA is found in the French block;
        /// an ID in no block, say STR_NONE, logs a missing-text line and comes back as STR_NONE, so
        /// the key itself appears on screen.
        /// </summary>
        public string GetText(string StringID)
        {
            if (!m_IsInitialized)
            {
                Init();
            }

            for (int Index = 0; Index < m_Strings.Count; ++Index)
            {
                if (m_CurrentLanguage == m_Strings[Index].m_Language)
                {
                    // IDs must match exactly; a null ID matches none of the stored literal IDs and
                    // is returned as null at the end.
                    if (StringID == m_Strings[Index].m_TextIDstr)
                    {
                        return (m_Strings[Index].m_String);
                    }
                }
            }
            // if not found, search in English
            for (int Index = 0; Index < m_Strings.Count; ++Index)
            {
                // English works as the fallback because every key in the table has an English
                // entry, so a key missing from another language still shows English text.
                if (Lng.English == m_Strings[Index].m_Language)
                {
                    if (StringID == m_Strings[Index].m_TextIDstr)
                    {
                        return (m_Strings[Index].m_String);
                    }
                }
            }
            // Returning the ID keeps the screen showing something for a missing key, and the log
            // line helps locate it.
            Debug.Log ("MISSING TEXT: " + StringID);
            return (StringID);
        }

        /// <summary>
        /// Runs Init first so the table exists and a later lazy Init returns early instead of
        /// rereading the preference over this choice.
        /// </summary>
        public void SetLanguage(Lng NewLanguage)
        {
            if (!m_IsInitialized)
            {
                Init();
            }
            m_CurrentLanguage = NewLanguage;
            // Init reads these codes back with the same spellings (sp for Spanish, cn for
            // Chinese), so a change here must be made in Init's switch too.
            string    NewLang = "en";
            switch (m_CurrentLanguage)
            {
                case Lng.Chinese:
                    NewLang = "cn";
                    break;
                case Lng.English:
                    NewLang = "en";
                    break;
                case Lng.French:
                    NewLang = "fr";
                    break;
                case Lng.German:
                    NewLang = "de";
                    break;
                case Lng.Italian:
                    NewLang = "it";
                    break;
                case Lng.Portuguese:
                    NewLang = "pt";
                    break;
                case Lng.Russian:
                    NewLang = "ru";
                    break;
                case Lng.Spanish:
                    NewLang = "sp";
                    break;
                // Reached only for a value outside the declared members, for example (Lng)42; it
                // resets the language to English and saves en.
                default:
                    m_CurrentLanguage = Lng.English;
                    NewLang = "en";
                    break;
            }
            // PlayerPrefs holds the value in memory until it is flushed, on quit or by
            // PlayerPrefs.Save, which is not called here.
            PlayerPrefs.SetString("Language", NewLang);
        }

        /// <summary>
        /// Maps the device language to a supported one: the three Chinese variants all become
        /// Chinese, and any language without a case, such as Japanese, keeps the English default.
        /// </summary>
        Lng GetSystemLanguage()
        {
            Lng NewLang = Lng.English;
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Chinese:
                case SystemLanguage.ChineseSimplified:
                case SystemLanguage.ChineseTraditional:
                    NewLang = Lng.Chinese;
                    break;
                case SystemLanguage.English:
                    NewLang = Lng.English;
                    break;
                case SystemLanguage.French:
                    NewLang = Lng.French;
                    break;
                case SystemLanguage.German:
                    NewLang = Lng.German;
                    break;
                case SystemLanguage.Italian:
                    NewLang = Lng.Italian;
                    break;
                case SystemLanguage.Portuguese:
                    NewLang = Lng.Portuguese;
                    break;
                case SystemLanguage.Russian:
                    NewLang = Lng.Russian;
                    break;
                case SystemLanguage.Spanish:
                    NewLang = Lng.Spanish;
                    break;
            }
            return (NewLang);
        }

        /// <summary>
        /// Returns at once after the first successful run. The preference defaults to system when
        /// never saved, so a fresh install follows the device; both system and any unrecognized
        /// code, for example es, take the device language.
        /// </summary>
        void Init()
        {
            if (m_IsInitialized)	// already initialized
                return;

            string    Lang = PlayerPrefs.GetString("Language", "system");
            switch (Lang)
            {
                case "cn":
                    m_CurrentLanguage = Lng.Chinese;
                    break;
                case "fr":
                    m_CurrentLanguage = Lng.French;
                    break;
                case "en":
                    m_CurrentLanguage = Lng.English;
                    break;
                case "de":
                    m_CurrentLanguage = Lng.German;
                    break;
                case "it":
                    m_CurrentLanguage = Lng.Italian;
                    break;
                case "pt":
                    m_CurrentLanguage = Lng.Portuguese;
                    break;
                case "ru":
                    m_CurrentLanguage = Lng.Russian;
                    break;
                case "sp":
                    m_CurrentLanguage = Lng.Spanish;
                    break;
                case "system":
                    m_CurrentLanguage = GetSystemLanguage();
                    break;
                default:
                    m_CurrentLanguage = GetSystemLanguage();
                    break;
            }

            // Built from literals: ten keys for each of the eight languages, 80 entries grouped by
            // language. Lookup follows this insertion order, and a new key needs at least an
            // English entry to avoid the missing-text path.
            m_Strings = new List <CLocalizedString>();
            // tutorial
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_SIGNS",
                "The sheep stupidly follow the signs.\nPut your commands on the floor so they can make it to the exit."));
            // The sign text above embeds \n, which GetText passes through unchanged, so whatever
            // displays it shows two lines.
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_FRIENDS",
                "Save the white sheep while paying attention to the fences."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_BADGUYS",
                "The farmers shoot on sight, be careful!"));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_JUMP",
                "The blue sheep can jump over all obstacles except fences."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_BREAK",
                "The red sheep destroy everything in their path, even the farmers... if the farmers don't see them."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_FIRE",
                "The green sheep can fire at the farmers, but don't hurt your friends!"));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_MULTISHEEP",
                "You can control several different sheep in a level."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_MULTISHEEP2",
                "Combining your sheep abilities is the key to success."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_COLORS",
                "The sheep follow the indications of their own color, as well as the white ones."));
            m_Strings.Add(new CLocalizedString(Lng.English, "STR_TUTO_ZEBRA",
                "The sheep always follow the zebra when they go over them."));

            // French block; like every non-English block it only needs the keys it translates,
            // since GetText falls back to English for the rest.
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_SIGNS",
                "Les moutons suivent les panneaux bêtement.\nPlacez vos ordres sur le sol pour atteindre la sortie."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_FRIENDS",
                "Sauvez les otages en faisant attention aux barrières."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_BADGUYS",
                "Les fermiers tirent à vue, ne passez pas dans leur champ de vision !"));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_JUMP",
                "Les moutons bleus peuvent sauter au-dessus des obstacles mais pas au-dessus des barrières."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_BREAK",
                "Les moutons rouges détruisent tout sur leur route, même les fermiers... si ces derniers ne les voient pas."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_FIRE",
                "Les moutons verts peuvent tirer sur les fermiers, mais attention à ne pas toucher vos amis !"));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_MULTISHEEP",
                "Il est possible de contrôler plusieurs moutons différents dans un même niveau de jeu."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_MULTISHEEP2",
                "Combiner les capacités de ses moutons est la clé du succès."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_COLORS",
                "Les moutons suivent les ordres blancs, ainsi que les ceux de leur propre couleur."));
            m_Strings.Add(new CLocalizedString(Lng.French, "STR_TUTO_ZEBRA",
                "Les moutons suivent obligatoirement les zébras lorsqu'ils passent dessus."));

            // German block. Entry order inside a block does not affect lookup; only the language
            // and ID pair does.
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_SIGNS",
                "Das Schaf folgt stupide den Zeichen."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_FRIENDS",
                "Rette die Geiseln, während du auf die Zäune achtest."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_BADGUYS",
                "Die Bauern schießen bei Sichtkontakt, sei vorsichtig!"));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_JUMP",
                "Blaue Schafe können Hindernisse, aber keine Zäune überspringen."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_BREAK",
                "Rote Schafe vernichten alles auf ihrem Weg, auch die Bauern ... wenn diese sie nicht sehen."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_FIRE",
                "Grüne Schafe können auf Bauern schießen, achte aber auf die Geiseln."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_MULTISHEEP",
                "In einem Level kannst du verschiedene Schafe steuern."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_MULTISHEEP2",
                "Die Fähigkeiten deiner Schafe zu kombinieren, ist der Schlüssel zum Erfolg."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_COLORS",
                "Die Schafe folgen den Kennzeichen ihrer eigenen Farbe und der Farbe Weiß."));
            m_Strings.Add(new CLocalizedString(Lng.German, "STR_TUTO_ZEBRA",
                "Die Schafe folgen zwangsläufig den Zebras, wenn sie darüber gehen."));

            // Italian block; texts come back exactly as stored, including the trailing space in
            // the sign text, because GetText does no trimming.
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_SIGNS",
                "I montoni seguono i segnali stupidamente. "));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_FRIENDS",
                "Salva gli ostaggi mentre fai attenzione ai recinti."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_BADGUYS",
                "Il fattore spara a vista, fai attenzione!"));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_JUMP",
                "I montoni blu possono saltare gli ostacoli ma non oltre il recinto."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_BREAK",
                "Le pecore rosse distruggono tutto sul loro cammino compresi i fattori... se questi non le vedono."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_FIRE",
                "I montoni verdi possono sparare ai fattori, ma fai attenzione agli ostaggi."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_MULTISHEEP",
                "Puoi controllare più pecore diverse per ogni livello."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_MULTISHEEP2",
                "Combinare le abilità dei tuoi montoni è la chiave del successo."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_COLORS",
                "Le pecore seguono le indicazioni di quelle dello stesso colore e di quelle bianche."));
            m_Strings.Add(new CLocalizedString(Lng.Italian, "STR_TUTO_ZEBRA",
                "I montoni seguono inevitabilmente le zebre quando ci passano sopra."));

            // Spanish block, chosen by the code sp in Init and SetLanguage.
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_SIGNS",
                "Las ovejas siguen las señales estúpidamente."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_FRIENDS",
                "Salva a los rehenes prestando atención a las vallas."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_BADGUYS",
                "¡Los granjeros disparan en seguida, ten cuidado!"));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_JUMP",
                "Las ovejas azules pueden saltar obstáculos pero no vallas."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_BREAK",
                "Las ovejas rojas destruyen todo lo que encuentran en su camino, incluso los granjeros... si los granjeros no las ven."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_FIRE",
                "Las ovejas verdes pueden disparar a los granjeros, pero ten cuidado con los rehenes."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_MULTISHEEP",
                "Podrás controlar varias ovejas diferentes en cada nivel."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_MULTISHEEP2",
                "Combinar las habilidades de tus ovejas es la clave del éxito."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_COLORS",
                "Las ovejas siguen las indicaciones de su color y las blancas."));
            m_Strings.Add(new CLocalizedString(Lng.Spanish, "STR_TUTO_ZEBRA",
                "Las ovejas no pueden evitar seguir a las cebras cuando pasan por encima."));

            // Portuguese block, chosen by the code pt.
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_SIGNS",
                "As ovelhas seguem estupidamente os sinais."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_FRIENDS",
                "Salva os reféns enquanto prestas atenção às cercas."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_BADGUYS",
                "Os agricultores têm boa pontaria, tem cuidado!"));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_JUMP",
                "As ovelhas azuis conseguem saltar por cima dos obstáculos, mas não por cima das cercas."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_BREAK",
                "As ovelhas vermelhas destroem tudo em seu caminho, mesmo os fazendeiros... se eles não as virem."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_FIRE",
                "As ovelhas verdes podem pegar disparar contra os agricultores, mas tem cuidado com os reféns."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_MULTISHEEP",
                "Você pode controlar várias ovelhas em cada nível."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_MULTISHEEP2",
                "Combinar as habilidades das tuas ovelhas é a chave para o sucesso."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_COLORS",
                "As ovelhas seguem as indicações da sua cor, bem como as indicações brancas."));
            m_Strings.Add(new CLocalizedString(Lng.Portuguese, "STR_TUTO_ZEBRA",
                "As ovelhas inevitavelmente seguem as zebras quando passam por elas."));

            // Russian block, chosen by the code ru.
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_SIGNS",
                "Овцы тупо следуют по указателям."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_FRIENDS",
                "Спасайте заложников и обращайте внимание на ограды."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_BADGUYS",
                "Осторожно: фермеры стреляют без предупреждения!"));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_JUMP",
                "Синие овцы перепрыгивают через препятствия, но не через ограды."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_BREAK",
                "Красные бараны уничтожают все на своем пути, включая фермеров... если те их не видят."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_FIRE",
                "Зеленые овцы могут стрелять в фермеров, но не попадите в заложников."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_MULTISHEEP",
                "На каждом уровне вы управляете различными баранами."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_MULTISHEEP2",
                "Ключ к успеху - правильно комбинировать способности овец."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_COLORS",
                "Бараны следуют по указателям своего цвета, а также белым указателям."));
            m_Strings.Add(new CLocalizedString(Lng.Russian, "STR_TUTO_ZEBRA",
                "Если овца заходит на зебру, она обязательно пойдет по ней."));

            // Chinese block, used for all three Chinese device languages and for the saved code
            // cn.
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_SIGNS",
                "将路标指示置于地面，绵羊会跟随指示移动。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_FRIENDS",
                "当心，勿撞栅栏。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_BADGUYS",
                "当心，勿入农夫射程内。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_JUMP",
                "蓝色的羊可以跳跃过障碍物，但是不能撞到栅栏。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_BREAK",
                "红色的羊可以清除所有路上的障碍物包括没有看见它的农夫。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_FIRE",
                "绿色的羊可以射击农夫，当心不要伤到同伴。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_MULTISHEEP",
                "几只羊可以同时行动。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_MULTISHEEP2",
                "协调羊的不同技能，才能过关。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_COLORS",
                "除白色之外，羊只能根据和自己身体同样颜色的指示牌行动。"));
            m_Strings.Add(new CLocalizedString(Lng.Chinese, "STR_TUTO_ZEBRA",
                "羊如果路过斑马线就会跟随斑马线指示方向行动。"));

            // Set last, so if building the table throws, the manager stays uninitialized and the
            // next public call runs Init again from scratch.
            m_IsInitialized = true;
        }
    }
}
