/*
 * Carries one recognition result, as handed to AudioRecEngineW.OnRecognized handlers, behind
 * read-only getters: whether it is final, its sentence id, the recognised and translated text, the
 * ASR type, the speaker, and the start and end of speech. Apart from the flag and the id, every
 * value is a string, including the start and end of speech.
 */
namespace SmartAudioModelWraper
{
    public class RecognizeResultW
    {
        private bool isFinal;
        private long sentenceId;
        private string result;
        private string translatedResult;
        private string asrType;
        private string speaker;
        private string startSpeech;
        private string endSpeech;

        public bool IsFinal()
        {
            return isFinal;
        }

        public long GetSentenceId()
        {
            return sentenceId;
        }

        public string GetResult()
        {
            return result;
        }

        public string GetTranslatedResult()
        {
            return translatedResult;
        }

        public string GetAsrType()
        {
            return asrType;
        }

        public string GetSpeaker()
        {
            return speaker;
        }

        public string GetStartSpeech()
        {
            return startSpeech;
        }

        public string GetEndSpeech()
        {
            return endSpeech;
        }
    }
}
