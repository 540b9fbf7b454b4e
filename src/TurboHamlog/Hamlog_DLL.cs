/*
 * Wraps the native THW2VBNET.dll so callers can read, search, step through, append and update log
 * records, and read master records, as plain objects. Each record passes through a per-handle
 * field buffer inside the DLL. A positioning call (THW_read, THW_seek, THW_skip or
 * dbf_read_Master) loads a record into that buffer, and ReadBuffer or ReadMasterBuffer then pull
 * fields out by index. Writes go the other way: SetBuffer fills the fields, then THW_append or
 * THW_update stores them. The wrappers turn native status codes other than SUCCESS into
 * HamlogDLLException, with the code kept in Reason; Init and CopyBuffer return their status
 * instead.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace TurboHamlog {
  /// <summary>
  /// One log record held as strings in the same order as buffer fields 1 to 14, plus two booleans
  /// decoded from the flag field. Every string starts empty, so an unset field is written to the
  /// buffer as an empty string rather than null.
  /// </summary>
  class Log {
    public String Call;			/* 交信コールサイン */
    public String Date;			/* 交信日		*/
    public String Time;			/* 交信時刻		*/
    public String His;			/* 先方RST		*/
    public String My;			/* 自局RST		*/
    public String Freq;			/* 周波数		*/
    public String Mode;			/* モード		*/
    public String Code;			/* マルチ			*/
    public String GL;			/* QTH			*/
    public String QSL;			/* QSL場所		*/
    public String Name;			/* 相手局名		*/
    public String QTH;			/* 相手局QTH		*/
    public String Remarks1;		/* Comment1		*/
    public String Remarks2;		/* Comment2		*/
    public bool CQ;			/* CQ(m_Flag)		*/
    public bool DX;			/* DX(m_Flag)		*/
    public Log() {
      Call = "";
      Date = "";
      Time = "";
      His = "";
      My = "";
      Freq = "";
      Mode = "";
      Code = "";
      GL = "";
      QSL = "";
      Name = "";
      QTH = "";
      Remarks1 = "";
      Remarks2 = "";
      CQ = false;
      DX = false;
    }
  }

  /// <summary>
  /// One master record, filled from master buffer fields 1 to 5 by the two-argument Read overload;
  /// all fields start empty.
  /// </summary>
  class Master {
    public String Code, QTH, Flag, Confirm, Location;

    public Master() {
      Code = "";
      QTH = "";
      Flag = "";
      Confirm = "";
      Location = "";
    }
  }

  /// <summary>
  /// Carries a native status code in Reason. Constructors that take no code set Reason to 0, which
  /// is the same value as SUCCESS.
  /// </summary>
  class HamlogDLLException : Exception {
    public readonly int Reason;
    public HamlogDLLException() : base() { Reason = 0; }
    public HamlogDLLException(string message)
        : base(message) { Reason = 0; }
    public HamlogDLLException(string message, Exception inner)
        : base(message, inner) { Reason = 0; }
    /// <summary>
    /// Reason is not restored from info here; it is set to 0, and the message is the base default.
    /// </summary>
    protected HamlogDLLException(
        System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) :
        base() { Reason = 0; }
    public HamlogDLLException(int code) : base() { Reason = code; }
    public HamlogDLLException(int code, string msg) : base(msg) { Reason = code; }
  }

  static class HamlogDLL {

    /// <summary>
    /// Used both as the StringBuilder capacity and as the length argument, so the DLL is told
    /// exactly the size of the managed buffer it writes into.
    /// </summary>
    const int BufferSize = 1024;

    public const int SUCCESS = 0;
    public const int IsQSOdata = 16;
    public const int IsMASdata = 32;
    /// <summary>
    /// Second buffer slot that Update fills with data2. Update overwrites this buffer, so anything
    /// a caller kept in it is lost.
    /// </summary>
    const int PrivateHandle = 15;

    /// <summary>
    /// Index of the flag field, in which bit 8 marks DX and bit 16 marks CQ. The same constant is
    /// also the second argument to THW_append and the fourth to THW_update.
    /// </summary>
    const int KAKUNIN_NO = 16;

    //   DLLの初期化    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int InitHamlogDLL();

    //   DLLのクローズ    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern void DoneHamlogDLL();

    //   文字データ読み出し   
    [DllImport("THW2VBNET.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern int THWVB_ReadBuffer(
    StringBuilder str,
    int strlen,
    int handle,
    int index
    );

    //   文字データ設定   
    [DllImport("THW2VBNET.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern int THWVB_SetBuffer(
    int handle,
    string s,
    Int16 n
    );

    //   バッファのコピー   
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int THWVB_CopyBuffer(
    int handle_dst,
    int handle_src
    );

    //   MASファイルを開く   
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    static extern int dbf_read_Master(
      int handle,
      int l,
      int handle2
    );

    //   MASデータ読み出し   
    [DllImport("THW2VBNET.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    static extern int THWVB_ReadMasterBuffer(
      StringBuilder str,
      int strlen,
      int handle,
      int index
      );

    //   DLL-DBファイルオープン    
    [DllImport("THW2VBNET.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int HamlogOpen(
    int handle,
    string s,
    int d
    );

    //   データベースのクローズ  
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int HamlogClose(
    int handle,
    int d
    );

    //  修正記録の上書きＵＰＤＡＴＥ   
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_update(
    int handle1,
    int handle2,
    int l,
    int d,       // ポインタ
    ref int p
    );

    //  任意の記録の読み込み   
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_read(
    int handle,
    int l,       // 場所ポインタ
    int d
    );

    //   データベースへの記録の追加    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_append(
    int handle,
    int l,       // ポインタ
    ref int p
    );

    //   省略データで前後操作    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_skip(
    int handle,
    int l,       // 場所ポインタ
    int m     // 移動量
    );

    //   SEEK関数    
    [DllImport("THW2VBNET.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_seek(
    int handle,
    string p,    // 文字データ
    int l      // データ長
    );

    //   配列読みトップファイル    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_top(
    int handle,
    int l     // ポインタ
    );

    //   配列読み最後のファイル    
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_btm(
    int handle,
    int l     // ポインタ
    );

    //  配列読みファイルフラッシュ  
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int THW_flush(
    int handle
    );

    //  データベースの記憶件数  
    [DllImport("THW2VBNET.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern int dbf_rcount(
    int handle,
    bool isQSO
        );

    /// <summary>
    /// Returns the DLL's initialisation status unchanged, without turning a failure into an
    /// exception.
    /// </summary>
    public static int Init() {
      return InitHamlogDLL();
    }
    public static void Done() {
      DoneHamlogDLL();
    }

    /// <summary>
    /// Reads field index of the record currently loaded for handle. Any non-zero status throws with
    /// that status as Reason, so a caller gets either the full call's result or an exception.
    /// </summary>
    public static String ReadBuffer(int handle, int index) {
      StringBuilder sb = new StringBuilder(BufferSize);
      int result = THWVB_ReadBuffer(sb, BufferSize, handle, index);
      if (result == SUCCESS) {
        return sb.ToString();
      }
      else {
        throw new HamlogDLLException(result, "エラー発生[ReadBuffer()] 理由=" + result.ToString());
      }
    }

    /// <summary>
    /// Writes one field into the handle's buffer. It either returns SUCCESS or throws, so the
    /// return value carries no further information.
    /// </summary>
    public static int SetBuffer(int handle, String s, Int16 index) {
      int ret = THWVB_SetBuffer(handle, s, index);
      if (ret != SUCCESS) {
        throw new HamlogDLLException(ret, "エラー発生[SetBuffer()] 理由=" + ret.ToString());
      }
      return SUCCESS;
    }

    /// <summary>
    /// Unlike the neighbouring wrappers, this passes the native status straight back without
    /// throwing.
    /// </summary>
    public static int CopyBuffer(int dst, int src) {
      return THWVB_CopyBuffer(dst, src);
    }

    /// <summary>
    /// Same pattern as ReadBuffer, but reads from the master-record buffer.
    /// </summary>
    public static String ReadMasterBuffer(int handle, int index) {
      StringBuilder sb = new StringBuilder(BufferSize);
      int result = THWVB_ReadMasterBuffer(sb, BufferSize, handle, index);
      if (result == SUCCESS) {
        return sb.ToString();
      }
      else {
        throw new HamlogDLLException(result, "エラー発生[ReadMasterBuffer()] 理由=" + result.ToString());
      }
    }

    /// <summary>
    /// dbf_rcount reports failure as a negative number, and the sign is flipped so Reason is
    /// positive. For example, -3 becomes Reason 3, while 0 or more is returned as the record count.
    /// </summary>
    public static int CountQSO(int handle) {
      int result = dbf_rcount(handle, true);
      if (result < 0) {
        result = -result;
        throw new HamlogDLLException(result, "エラー発生[CountQSO()] 理由=" + result.ToString());
      }
      return result;
    }

    /// <summary>
    /// Same as CountQSO, but passes isQSO false so that master records are counted.
    /// </summary>
    public static int CountMaster(int handle) {
      int result = dbf_rcount(handle, false);
      if (result < 0) {
        result = -result;
        throw new HamlogDLLException(result, "エラー発生[CountMaster()] 理由=" + result.ToString());
      }
      return result;
    }

    /// <summary>
    /// Positions the handle on the record at pointer with THW_read, then copies fields 1 to 14 and
    /// the flag field out of the buffer. Fields must be read after the positioning call, because
    /// ReadBuffer only sees whichever record the last positioning call loaded.
    /// </summary>
    public static Log Read(int handle, int pointer, int flag) {
      int ret = THW_read(handle, pointer, flag);
      if (ret == SUCCESS) {
        Log log = new Log();
        try {
          log.Call = ReadBuffer(handle, 1);
          log.Date = ReadBuffer(handle, 2);
          log.Time = ReadBuffer(handle, 3);
          log.His = ReadBuffer(handle, 4);
          log.My = ReadBuffer(handle, 5);
          log.Freq = ReadBuffer(handle, 6);
          log.Mode = ReadBuffer(handle, 7);
          log.Code = ReadBuffer(handle, 8);
          log.GL = ReadBuffer(handle, 9);
          log.QSL = ReadBuffer(handle, 10);
          log.Name = ReadBuffer(handle, 11);
          log.QTH = ReadBuffer(handle, 12);
          log.Remarks1 = ReadBuffer(handle, 13);
          log.Remarks2 = ReadBuffer(handle, 14);
          // The flag field arrives as decimal text. For example, "24" parses to 24 = 8|16, so both
          // DX and CQ become true, while "8" sets only DX. Text that int.Parse rejects raises
          // FormatException, which the catch below does not handle.
          int mflag = int.Parse(ReadBuffer(handle, KAKUNIN_NO));
          if ((mflag & 0x08) != 0) {
            log.DX = true;
          }
          else {
            log.DX = false;
          }
          if ((mflag & 0x10) != 0) {
            log.CQ = true;
          }
          else {
            log.CQ = false;
          }
        }
        catch (HamlogDLLException ex) {
          throw new HamlogDLLException(ex.Reason, "エラー発生[Read(), GetBuffer] 理由=" + ex.Reason.ToString());
        }
        return log;
      }
      else {
        throw new HamlogDLLException(ret, "エラー発生[Read()] 理由=" + ret.ToString());
      }

    }

    /// <summary>
    /// Searches with THW_seek using the text p and the length l. It then extracts the found record
    /// field by field, exactly as Read does. A non-SUCCESS search status throws instead of
    /// returning a Log.
    /// </summary>
    public static Log Seek(int handle, string p, int l) {
      int ret = THW_seek(handle, p, l);
      if (ret == SUCCESS) {
        Log log = new Log();
        try {
          log.Call = ReadBuffer(handle, 1);
          log.Date = ReadBuffer(handle, 2);
          log.Time = ReadBuffer(handle, 3);
          log.His = ReadBuffer(handle, 4);
          log.My = ReadBuffer(handle, 5);
          log.Freq = ReadBuffer(handle, 6);
          log.Mode = ReadBuffer(handle, 7);
          log.Code = ReadBuffer(handle, 8);
          log.GL = ReadBuffer(handle, 9);
          log.QSL = ReadBuffer(handle, 10);
          log.Name = ReadBuffer(handle, 11);
          log.QTH = ReadBuffer(handle, 12);
          log.Remarks1 = ReadBuffer(handle, 13);
          log.Remarks2 = ReadBuffer(handle, 14);
          int mflag = int.Parse(ReadBuffer(handle, KAKUNIN_NO));
          if ((mflag & 0x08) != 0) {
            log.DX = true;
          }
          else {
            log.DX = false;
          }
          if ((mflag & 0x10) != 0) {
            log.CQ = true;
          }
          else {
            log.CQ = false;
          }
        }
        catch (HamlogDLLException ex) {
          throw new HamlogDLLException(ex.Reason, "エラー発生[Read(), GetBuffer] 理由=" + ex.Reason.ToString());
        }
        return log;
      }
      else {
        throw new HamlogDLLException(ret, "エラー発生[Read()] 理由=" + ret.ToString());
      }
    }

    /// <summary>
    /// Moves relative to the current record through THW_skip, then extracts the record it lands on
    /// in the same way as Read. The arguments are passed in the order given: m goes into THW_skip's
    /// position-pointer parameter and l into its move-amount parameter.
    /// </summary>
    public static Log Skip(int handle, int m, int l) {
      int ret = THW_skip(handle, m, l);
      if (ret == SUCCESS) {
        Log log = new Log();
        try {
          log.Call = ReadBuffer(handle, 1);
          log.Date = ReadBuffer(handle, 2);
          log.Time = ReadBuffer(handle, 3);
          log.His = ReadBuffer(handle, 4);
          log.My = ReadBuffer(handle, 5);
          log.Freq = ReadBuffer(handle, 6);
          log.Mode = ReadBuffer(handle, 7);
          log.Code = ReadBuffer(handle, 8);
          log.GL = ReadBuffer(handle, 9);
          log.QSL = ReadBuffer(handle, 10);
          log.Name = ReadBuffer(handle, 11);
          log.QTH = ReadBuffer(handle, 12);
          log.Remarks1 = ReadBuffer(handle, 13);
          log.Remarks2 = ReadBuffer(handle, 14);
          int mflag = int.Parse(ReadBuffer(handle, KAKUNIN_NO));
          if ((mflag & 0x08) != 0) {
            log.DX = true;
          }
          else {
            log.DX = false;
          }
          if ((mflag & 0x10) != 0) {
            log.CQ = true;
          }
          else {
            log.CQ = false;
          }
        }
        catch (HamlogDLLException ex) {
          throw new HamlogDLLException(ex.Reason, "エラー発生[Read(), GetBuffer] 理由=" + ex.Reason.ToString());
        }
        return log;
      }
      else {
        throw new HamlogDLLException(ret, "エラー発生[Read()] 理由=" + ret.ToString());
      }
    }

    /// <summary>
    /// Fills every field of the handle's buffer from data and rebuilds the flag number from DX and
    /// CQ, then calls THW_append to add the buffer as a new record. The prompt choice goes in
    /// through result (1 with a prompt, 0 without), and whatever THW_append writes back into it is
    /// returned.
    /// </summary>
    public static int Append(int handle, Log data, bool prompt_on) {
      int result, ret, m;
      try {
        SetBuffer(handle, data.Call, 1);
        SetBuffer(handle, data.Date, 2);
        SetBuffer(handle, data.Time, 3);
        SetBuffer(handle, data.His, 4);
        SetBuffer(handle, data.My, 5);
        SetBuffer(handle, data.Freq, 6);
        SetBuffer(handle, data.Mode, 7);
        SetBuffer(handle, data.Code, 8);
        SetBuffer(handle, data.GL, 9);
        SetBuffer(handle, data.QSL, 10);
        SetBuffer(handle, data.Name, 11);
        SetBuffer(handle, data.QTH, 12);
        SetBuffer(handle, data.Remarks1, 13);
        SetBuffer(handle, data.Remarks2, 14);
        // Builds the flag value as the inverse of Read's decoding: DX alone gives 8, CQ alone
        // gives 16, both give 24, and neither gives 0.
        m = 0;
        if (data.DX) {
          m |= 8;
        }
        if (data.CQ) {
          m |= 16;
        }
        SetBuffer(handle, m.ToString(), KAKUNIN_NO);
      }
      catch (HamlogDLLException ex) {
        throw new HamlogDLLException(ex.Reason, "エラー発生[Append(), SetBuffer] 理由=" + ex.Reason.ToString());
      }
      result = 0;
      if (prompt_on) {
        result = 1;
      }
      ret = THW_append(handle, KAKUNIN_NO, ref result);
      if (ret != SUCCESS) {
        throw new HamlogDLLException(ret, "エラー発生[Append(), API] 理由=" + ret.ToString());
      }
      return result;
    }

    /// <summary>
    /// Writes data1 into the handle's buffer and data2 into the PrivateHandle buffer. THW_update
    /// then receives both handles together with pointer and the in/out result. Either SetBuffer
    /// block failing throws before THW_update is reached, so nothing is stored on a partial fill.
    /// </summary>
    public static int Update(int handle, Log data1, Log data2, int pointer, bool prompt_on) {
      int result, ret, m;

      try {
        SetBuffer(handle, data1.Call, 1);
        SetBuffer(handle, data1.Date, 2);
        SetBuffer(handle, data1.Time, 3);
        SetBuffer(handle, data1.His, 4);
        SetBuffer(handle, data1.My, 5);
        SetBuffer(handle, data1.Freq, 6);
        SetBuffer(handle, data1.Mode, 7);
        SetBuffer(handle, data1.Code, 8);
        SetBuffer(handle, data1.GL, 9);
        SetBuffer(handle, data1.QSL, 10);
        SetBuffer(handle, data1.Name, 11);
        SetBuffer(handle, data1.QTH, 12);
        SetBuffer(handle, data1.Remarks1, 13);
        SetBuffer(handle, data1.Remarks2, 14);
        m = 0;
        if (data1.DX) {
          m |= 8;
        }
        if (data1.CQ) {
          m |= 16;
        }
        SetBuffer(handle, m.ToString(), KAKUNIN_NO);
      }
      catch (HamlogDLLException ex) {
        throw new HamlogDLLException(ex.Reason, "エラー発生[Update(), SetBuffer] 理由=" + ex.Reason.ToString());
      }
      try {
        // Copying first means any buffer fields this method never sets start out in PrivateHandle
        // with the values from handle. The status returned by the copy is not checked.
        CopyBuffer(PrivateHandle, handle);
        SetBuffer(PrivateHandle, data2.Call, 1);
        SetBuffer(PrivateHandle, data2.Date, 2);
        SetBuffer(PrivateHandle, data2.Time, 3);
        SetBuffer(PrivateHandle, data2.His, 4);
        SetBuffer(PrivateHandle, data2.My, 5);
        SetBuffer(PrivateHandle, data2.Freq, 6);
        SetBuffer(PrivateHandle, data2.Mode, 7);
        SetBuffer(PrivateHandle, data2.Code, 8);
        SetBuffer(PrivateHandle, data2.GL, 9);
        SetBuffer(PrivateHandle, data2.QSL, 10);
        SetBuffer(PrivateHandle, data2.Name, 11);
        SetBuffer(PrivateHandle, data2.QTH, 12);
        SetBuffer(PrivateHandle, data2.Remarks1, 13);
        SetBuffer(PrivateHandle, data2.Remarks2, 14);
        m = 0;
        if (data2.DX) {
          m |= 8;
        }
        if (data2.CQ) {
          m |= 16;
        }
        SetBuffer(PrivateHandle, m.ToString(), KAKUNIN_NO);
      }
      catch (HamlogDLLException ex) {
        throw new HamlogDLLException(ex.Reason, "エラー発生[Update(), SetBuffer(private)] 理由=" + ex.Reason.ToString());
      }

      // Without a prompt the in/out value is 1 + 16 = 17, and with a prompt it is 0. This is the
      // opposite of Append, which uses 1 with a prompt and 0 without. The value THW_update leaves
      // in result is returned.
      result = 1 + KAKUNIN_NO;
      if (prompt_on) {
        result = 0;
      }
      ret = THW_update(handle, PrivateHandle, pointer, KAKUNIN_NO, ref result);
      if (ret != SUCCESS) {
        throw new HamlogDLLException(ret, "エラー発生[Append(), API] 理由=" + ret.ToString());
      }
      return result;
    }

    /// <summary>
    /// This overload is chosen when there are two arguments. It loads the master record at pointer
    /// with dbf_read_Master, passing handle as both its first and third arguments, then reads
    /// master buffer fields 1 to 5.
    /// </summary>
    public static Master Read(int handle, int pointer) {
      int ret = dbf_read_Master(handle, pointer, handle);
      if (ret == SUCCESS) {
        Master mas = new Master();
        try {
          mas.Code = ReadMasterBuffer(handle, 1);
          mas.QTH = ReadMasterBuffer(handle, 2);
          mas.Flag = ReadMasterBuffer(handle, 3);
          mas.Confirm = ReadMasterBuffer(handle, 4);
          mas.Location = ReadMasterBuffer(handle, 5);
        }
        catch (HamlogDLLException ex) {
          throw new HamlogDLLException(ex.Reason, "エラー発生[Read(), GetBuffer] 理由=" + ex.Reason.ToString());
        }
        return mas;
      }
      else {
        throw new HamlogDLLException(ret, "エラー発生[Read()] 理由=" + ret.ToString());
      }
    }

  }

}
