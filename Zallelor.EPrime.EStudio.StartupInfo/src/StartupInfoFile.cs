/*
 * Pairs a StartupInfoData with the file name it was last loaded from or saved to; loading a file
 * replaces the data with a fresh instance rather than merging into the old one.
 */
namespace Zallelor.EPrime.EStudio.StartupInfo.Data {
    public class StartupInfoFile {
        private string             _filename;
        private StartupInfoData    _startupInfoData = new StartupInfoData();

        public StartupInfoFile() {
        }

        private void Load(StartupInfoData startupInfoData) {
            _startupInfoData = startupInfoData;
        }

        private void Load(string filename) {
            _startupInfoData = new StartupInfoData();
            _startupInfoData.Load(filename);
            _filename = filename;
        }

        private void Save(string filename) {
            _startupInfoData.Save(filename);
            _filename = filename;
        }
    }
}
