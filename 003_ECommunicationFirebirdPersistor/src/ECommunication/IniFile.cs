using System.Runtime.InteropServices;
using System.Text;

namespace ECommunication
{
    public class IniFile
    {
        public string path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section,
        string key, string val, string filePath);
        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
            int size, string filePath);

        /// <summary>
        /// INIFile Constructor.
        /// </summary>
        /// <PARAM name="INIPath"></PARAM>
        public IniFile(string INIPath)
        {
            path = INIPath;
        }
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// Section name
        /// <PARAM name="Key"></PARAM>
        /// Key Name
        /// <PARAM name="Value"></PARAM>
        /// Value Name
        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        /// <PARAM name="Section"></PARAM>
        /// <PARAM name="Key"></PARAM>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            StringBuilder temp = new StringBuilder(255);
            int i = GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }
    }
}
//Файловете с разширение .ini са текстови файлове, които обикновено съдържат настройки за конфигурация на програма. През годините налагат употребата на по-сложни решения и .ini файловете почти напълно отпадат, но и до днес могат да се срещнат доста такива файлове в повечето инсталации на Windows.
//Форматът им е следния: Приложната софтуерна единица е събрала няколко променливи в група, така че конфигурацията да е по-лесна. За всяка група се задава името й в квадратни скоби. Във всеки ред е записана една настройка под формата променлива/стойност
//
//Имплементация на клас за достъп до .ini файлове със сл функции:
//
//    1. Четене на .ini файл
//    2. Писане на .ini файл
