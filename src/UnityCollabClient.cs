/*
 * Unity subclass of the collaboration client that forwards network events to CollabConnection.
 * Each user and channel change is funnelled into ChannelsChanged, which asks the connection to
 * rebuild its channel list, while connection and text events go to matching connection methods.
 * NewSpeexData decodes Speex frames at 32 kHz into a 10-second looping AudioClip on the main
 * camera. UnityIncomingVoice converts each speaker's raw 16-bit frames to floats and hands them to
 * CollabConnection for buffering.
 */
using UnityEngine;

using ColabClient;

using NSpeex;

using System;

internal class UnityCollabClient : CollabClient
{
    public CollabConnection Con;

    //Our Speex Decoder
    private SpeexDecoder Decoder;

    //Our audio source
    private AudioSource ASrc;
    private AudioClip AC;

    /// <summary>
    /// Scratch space of 1,048,576 samples that is reused for every decoded frame.
    /// </summary>
    private short [] DecodeBuffer = new short [1024 * 1024];
    
    /// <summary>
    /// Sample offset in the clip of the latest write.
    /// </summary>
    private int LastWrite;
    /// <summary>
    /// Clip length in samples, set when the clip is created.
    /// </summary>
    private int AudioLoopPoint;


    public UnityCollabClient()
    {
    }

    public void ChangeGroup(int GroupID)
    {
    }

    public void UpdateList()
    {
    }

    override public void ChannelsChanged()
    {
        Debug.Log("The channel list has changed!");
        Con.UpdateChannelList();
    }

    /// <summary>
    /// 8000 Hz or less selects narrow band, up to 16000 wide, and anything above ultra-wide;
    /// NewSpeexData's fixed 32000 gives ultra-wide.
    /// </summary>
    private static BandMode GetBandMode(int sampleRate) {
        if (sampleRate <= 8000) {
            return BandMode.Narrow;
        }
        else if (sampleRate  <= 16000) {
            return BandMode.Wide;
        }
        else
            return BandMode.UltraWide;
    }
   

    override public void NewSpeexData(byte[] buffer, int offset, ulong Sequence)
    {
        Debug.LogError("NEWSPEEXDATA");
        int SampleRate = 32000;


        BandMode BM;

        // The decoder is created once, on the first frame, and reused after that.
        if (Decoder == null)
        {
            //Set up our decoder
            BM= GetBandMode(SampleRate);
            Decoder = new SpeexDecoder(BM, true);

        }

        // Decodes from offset to the end of the buffer; decode_size is the number of samples
        // written into DecodeBuffer.
        int decode_size = Decoder.Decode(buffer, offset, buffer.Length - offset, DecodeBuffer, 0, false);


        if (AC == null)
        {
            // 32000 × 10 = 320000 samples, mono.
            AudioLoopPoint = SampleRate * 10;//10 seconds
            AC = AudioClip.Create("Incoming Audio", AudioLoopPoint, 1, SampleRate, false);
        }
        float[] SampleData = new float[decode_size];

        // Each 16-bit sample is divided by 32767 to map it into about -1..1, e.g. 16384 becomes
        // about 0.5.
        for (int i = 0; i < decode_size; i++)
        {
            //next lets convert the data
            SampleData[i] = DecodeBuffer[i] / 32767.0f;

        }
        Debug.Log("Writing out a total of " + decode_size + " bytes to the audio sample.");

        // Data is written 1024 samples ahead of the play position; if it would run past the loop
        // point it goes to sample 0, e.g. 319500 + 1024 + 960 exceeds 320000.
        LastWrite = 0;
        if (ASrc != null)
            LastWrite = ASrc.timeSamples + 1024;

        if (LastWrite + decode_size > AudioLoopPoint) {
            Debug.Log("Forget this!");
            LastWrite = 0;
            AC.SetData(SampleData, LastWrite);
        } else {
            AC.SetData(SampleData, LastWrite );
        }

        //Add some data to it, add it to the Audio Source

        if (ASrc == null)
        {
            // The looping source is created on the first frame, so later frames only write new
            // data into the clip it plays.
            ASrc = Camera.main.gameObject.AddComponent<AudioSource>();

            if (ASrc != null)
            {
                ASrc.loop = true;
                ASrc.clip = AC;
                ASrc.Play();
            }
        }
    }



   


    public class UnityIncomingVoice : IncomingVoice
	{
		
		
		public AudioClip CircularBuffer;
		public AudioSource CircularSource;
		
		public UnityCollabClient Client;

        private int BufLen= 0;
        private int LastWrite= 0;

        /// <summary>
        /// The session number, cast to int, identifies the speaker to CollabConnection.
        /// </summary>
        int SpeakerID { get { return (int)Session; } }

        public UnityIncomingVoice()
		{
		}
		
		override public void NewVoiceData()
		{
            // Byte pairs are read as 16-bit samples in the machine's byte order and divided by
            // 32768, e.g. 6 bytes give 3 samples; LastWrite stays 0 in this class.
            byte[] _data = GetFrameBytes(0);
            int count = _data.Length / 2;
            float[] data = new float[count];
            int i = 0;
            while (i < count)
            {
                data[i] = BitConverter.ToInt16(_data, i*2) / 32768.0f;
                i++;
            }

            

            Client.Con.BufferAudioData(data, LastWrite, SpeakerID);
        }
		
		override public void StartSpeaking()
		{
			Debug.Log("Someone has started speaking!");
		}

        private void OnAudioRead(float[] data)
        {
            //Write out our data
            byte[] _data = GetFrameBytes(0);

            //point our data into _data
            for (int i = 0; i < data.Length; i++)
            {
                //We will do a data conversion in here
                data[i] = BitConverter.ToInt16(_data, i*2) / 32768.0f;

            }
        }
		
		/// <summary>
		/// Tells the connection this speaker has stopped, keyed by SpeakerID.
		/// </summary>
		override public void StopSpeaking()
		{
			Debug.Log("Someone has stopped speaking!");
            Client.Con.StopSpeaking(SpeakerID);
        }
	
	}

    /// <summary>
    /// The connection is told before the base class handles the session.
    /// </summary>
    public override void Connected(int Sess)
    {
        
        Con.HasConnected();

        base.Connected(Sess);

    }

    public override void UsersChanged()
    {

        ChannelsChanged();
    }

    public override void UserStateChanged(User U)
    {

        ChannelsChanged();
    }

    public override void ChannelAdded(Channel C)
    {
        ChannelsChanged();
    }

    public override void UserAdded(User U)
    {

        ChannelsChanged();
    }


    public override void ChannelRemoved(Channel C)
    {
        ChannelsChanged();
    }



    public override void UserRemoved(User U)
    {

        ChannelsChanged();
    }



    /// <summary>
    /// Falls back to the CollabConnection singleton when Con is unset; the sender ID is cast to
    /// int.
    /// </summary>
    public override void NewTextMessage(string Msg, uint From)
    {
        if (Con == null)
            Con = CollabConnection.Instance;
        
        Con.TextMessageArrived(Msg, (int)From);
    }

    /// <summary>
    /// Each call makes a new voice object bound to this client, so its callbacks reach Con.
    /// </summary>
    public override IncomingVoice CreateIVoice()
    {
        //This is a unity backed IncomingVoice interface
        //We need to create a Unity object HERE no matter what

        UnityIncomingVoice AUIV = new UnityIncomingVoice();
        AUIV.Client = this;

        return AUIV;
    }
}
