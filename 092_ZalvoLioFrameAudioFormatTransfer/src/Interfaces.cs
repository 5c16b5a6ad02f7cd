/*
 * Defines the target formats and the provider contract the service uses. Through it the service
 * pulls work, reports queued items, progress and results, and passes on errors. ManualDataInput
 * decides whether polling runs. FileTransferDataInput returns whether more data may follow.
 */
using System;
using System.Collections.Generic;

namespace ZalvoLio.Frame.AudioFormatTransfer
{
    public enum AudioFormat
    { 
        AUDIO_MP3 = 0,
        AUDIO_AMR = 1
    }
    public interface IAudioTransferDataProvider 
    {
        bool ManualDataInput { get; }
        bool FileTransferDataInput(out List<AudioFormatTransferData> data);
        void NotifyFileTransferProcessing(List<AudioFormatTransferData> data);
        void NotifyDataInputException(AggregateException Err);
        bool NotifyProcessException(AudioFormatTransferData data, AggregateException Err);

        void NotifyFileTransferFinished(AudioFormatTransferResult data);

        void NotifyErr(Exception Err);

        void NotifyProcess(string msg);
    }
}
