/*
 * A TCP client for a framed binary protocol. EDBeginConnect resolves the host and opens an
 * asynchronous connection. Once connected, one BeginRead chain keeps filling a receive buffer and
 * cutting it into frames. Each frame has a fixed header (version, XOR check code, compression and
 * cipher types, two command words, total size) and a payload of JSON text, which may be
 * zlib-compressed and always passes through a symmetric cipher; EDBeginSend builds the same frame
 * from an object. Heartbeat frames are answered here and set ServerTime, while all other frames go
 * to the read callback with the id EDBeginConnect returned. Any failure ends in Reset, which
 * closes the socket and drops the callbacks.
 */
using System;
using System.Net.Sockets;
using System.Text;
using UnityEngine;
using Encryptspace;
using Stringcp.Compress;

/// 读取Buffer
internal class StateObject
{
    /// <summary>
    /// Callbacks compare client with _tcp so that I/O finishing on a closed or replaced socket does
    /// not touch the current connection; the one instance is shared by the read chain and by sends.
    /// </summary>
    public TcpClient client = null;
    public const int BufferSize = 1024;
    /// <summary>
    /// Each BeginRead fills at most these 1024 bytes, which TCPReadCallBack then copies into
    /// _recvBuffer.
    /// </summary>
    public byte[] buffer = new byte[BufferSize];
    public System.String readType = null;
    public StringBuilder messageBuffer = new StringBuilder();
}

public class EDTcpClient
{
    private String _ip = "";
    private int _port;
    private TcpClient _tcp;
    private NetworkStream _workStream;
    /// <summary>
    /// Server clock taken from the last heartbeat payload and pushed forward by RunTime; it stays
    /// zero until the first heartbeat arrives.
    /// </summary>
    private long _serverTime;
    public OnEDTcpClientRead _onRead;
    public OnEDTcpClientConnectRst _onConnectRst;
    public OnEDTcpClientDisConnected _onDisconnected;
    /// <summary>
    /// A fresh id is made on each EDBeginConnect and handed to every callback, so the owner can
    /// tell events of an older connection apart.
    /// </summary>
    private string _connectionId;
    /// <summary>
    /// Cipher type written into every outgoing header; incoming frames are deciphered by the type
    /// in their own header instead.
    /// </summary>
    private TcpDefine.CRYPTOTYPE sendCryptType = TcpDefine.CRYPTOTYPE.CUSTOM_SYM_2;
    /// <summary>
    /// Count of bytes in _recvBuffer not yet cut into frames; the unread data always starts at
    /// index 0.
    /// </summary>
    private int _recvSize;
    private StateObject state = new StateObject();
    /// <summary>
    /// Room for five full-size packages, so partial and whole frames can wait here between reads.
    /// </summary>
    private byte[] _recvBuffer = new byte[TcpDefine.TCP_PACKAGE_SIZE * 5];
    public long ServerTime { get { return _serverTime; } }

    private void log(string msg, int type = 0) {
        if( type == 0 )
            Debug.Log( "EDTcpClient:" + msg );
        else if( type == 1 )
            Debug.LogError( "EDTcpClient:" + msg );
    }
    /// 是否已连接（当前连接为这个对象创建的）
    public bool isConnected { get { return _tcp != null && _tcp.Connected; } }

    public string EDBeginConnect(string ip, int port, OnEDTcpClientConnectRst onConnectRst,
                              OnEDTcpClientRead onRead, OnEDTcpClientDisConnected onDisconnected) {
        // Reset first closes any previous socket and clears the old callbacks, so nothing of an
        // earlier connection reports into the new one.
        Reset();
        _onConnectRst = onConnectRst;
        _onRead = onRead;
        _onDisconnected = onDisconnected;
        _connectionId = WMUtils.UUID();
        
        _ip = ip;
        _port = port;
        try {

            // 判断地址族，如果是ipv6的，创建ipv6的流。
            bool isIPv6 = false;
            // Name resolution runs synchronously on the caller's thread, and only the first
            // address decides between an IPv6 socket and a default one.
            System.Net.IPAddress[] ips = System.Net.Dns.GetHostAddresses( ip );
            if( ips.Length > 0 ) {
                Debug.Log( "地址族：" + ips[0].AddressFamily.ToString() );

                if(ips[0].AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6 ) {
                    isIPv6 = true;
                }
            }

            if( isIPv6) {
                _tcp = new System.Net.Sockets.TcpClient( System.Net.Sockets.AddressFamily.InterNetworkV6 );
                log( "开始tcp连接ipv6: " + _ip + ":" + _port );
            }
            else {
                _tcp = new System.Net.Sockets.TcpClient();
                log( "开始tcp连接default: " + _ip + ":" + _port );
            }


            // The socket itself is the async state, so ConnectCallback can tell whether this
            // attempt is still the current one.
            _tcp.BeginConnect( _ip, _port, new AsyncCallback( ConnectCallback ), _tcp );
        } catch( System.Exception ex ) {
            // On a failure this early, the connect callback fires before this method returns, so
            // the owner sees the id in the callback before it gets it as the return value.
            safeConnected( false, "EDBeginConnect:连接失败！" + ex.Message );
        }

        return _connectionId;
    }

    public void Reset() {
        Debug.Log( "call Reset()" );
        _onConnectRst = null;
        _onRead = null;
        _onDisconnected = null;
        // Dropping the unread byte count means a half-received frame never carries over into a
        // later connection.
        _recvSize = 0;

        try {
            if( _workStream != null ) {
                _workStream.Close();
                _workStream = null;
            }
            if( _tcp != null ) {
                // 先置空再关闭：关闭触发的旧连接回调不会被当作当前连接
                TcpClient tcp = _tcp;
                _tcp = null;
                tcp.Close();
            }
        } catch( Exception e ) {
            // Even when closing throws, both fields are cleared so isConnected reports false
            // afterwards.
            _workStream = null;
            _tcp = null;
            log( "断开连接失败! " + e.Message, 1 );
        }
    }
    #region 发送消息到服务端
    public void DestroyThis() {
        Debug.Log( "DestroyThis!" );
        Reset();
    }

    public bool EDBeginSend(ushort mainCmd, ushort subCmd, object msg) {
        try {
            if( _workStream != null && _workStream.CanWrite ) {
                string json = WMJson.Serialize(msg);

                string payload = json;
                byte nowCompressType = TcpDefine.COMPRESSTYPE_NONE;
                // Compression is tried only above COMPRESS_SIZE characters, and its Base64 text is
                // kept only when shorter than the JSON; the compress type in the header tells the
                // peer which form it got.
                if( json.Length > TcpDefine.COMPRESS_SIZE ) {
                    payload = ZlibCompress.CompressString( json );
                    if( payload.Length > json.Length ) { // 压缩了比没压缩还长，则采用原串。
                        Debug.LogError( "警告：压缩后比原字符串还长，使用原字符串，不压缩！原字符串：" + json );
                        payload = json;
                        nowCompressType = TcpDefine.COMPRESSTYPE_NONE;
                    } else {
                        nowCompressType = TcpDefine.COMPRESSTYPE_ZIP;
                    }
                } else {
                    payload = json;
                    nowCompressType = TcpDefine.COMPRESSTYPE_NONE;
                }

                // 加密
                byte[] data = Encoding.UTF8.GetBytes( payload );
                data = EncryptoPacket( data, (uint)data.Length, sendCryptType );

                // Total frame length as it goes into the header: the header plus the ciphered
                // payload bytes, not the character count of the JSON.
                uint size = (uint)(TcpDefine.TCP_HEADSIZE + data.Length);

                // The receiver refuses frames over the same limit at its end.
                if( size > TcpDefine.TCP_PACKAGE_SIZE ) {
                    Debug.LogError( "error! 发送数据超长， 长度:" + size );
                    return false;
                }

                // Layout: byte 0 is the version, 1 the check code, 2 the compression, 3 the
                // cipher, 4–5 mainCmd, 6–7 subCmd, 8–11 the total size and 12–15 zero, with the
                // payload from byte 16; all numbers are little-endian.
                byte[] bytes = new byte[size];
                int offsetSend = 0;
                WriteBytesLE( bytes, TcpDefine.TCP_NET_VER, offsetSend ); // 起始1字节写版本号
                WriteBytesLE( bytes, (byte)0, offsetSend + 1 ); // 其次1字节为校验码，稍后写入
                WriteBytesLE( bytes, nowCompressType, offsetSend + 2 ); // 写入压缩类型
                WriteBytesLE( bytes, (byte)sendCryptType, offsetSend + 3 ); // 写入加密类型

                offsetSend += 4;

                WriteBytesLE( bytes, mainCmd, offsetSend );
                WriteBytesLE( bytes, subCmd, offsetSend + 2 );

                offsetSend += 4;

                WriteBytesLE( bytes, size, offsetSend );
                offsetSend += 4;
                WriteBytesLE( bytes, (uint)0, offsetSend );
                offsetSend += 4;

                WriteBytesLE( bytes, data, offsetSend );

                // The check code is written last because it covers every byte from index 2 to the
                // end, the payload included.
                WriteBytesLE( bytes, computeCheckCode( bytes, (uint)bytes.Length ), 1 );

                state.client = _tcp;
                // The write is not awaited, so true means the write was started, not that it
                // reached the server.
                _workStream.BeginWrite( bytes, 0, bytes.Length, new AsyncCallback( TCPWriteCallBack ), state );
                return true;
            } else {
                // A send without a usable stream counts as a disconnection and goes through Reset,
                // which also clears the callbacks.
                safeDisconnected( "EDBeginSend: 不满足条件：workStream != null && workStream.CanWrite" );
                return false;
            }
        } catch( Exception e ) {
            safeDisconnected( "EDBeginSend: " + e.Message );
            return false;
        }
    }
    /// <summary>
    /// Runs when a write finishes and only logs, with codes 0–2, when the socket was closed or
    /// replaced in the meantime.
    /// </summary>
    private void TCPWriteCallBack(IAsyncResult ar) {
        StateObject state = (StateObject)ar.AsyncState;
        if( state.client == null || !state.client.Connected ) {
            Debug.LogError( "TCPWriteCallBack err code : 0" );
            return;
        }
        if( state.client != _tcp ) {
            Debug.LogError( "TCPWriteCallBack err code : 1" );
            return;
        }
        if( _tcp.GetStream() != _workStream ) {
            Debug.LogError( "TCPWriteCallBack err code : 2" );
            return;
        }
    }
    private void WriteBytesLE(byte[] bytes, byte v, int offsetSend) {
        bytes[offsetSend] = v;
    }
    /// <summary>
    /// Example: 0x1234 goes out as 0x34 at offsetSend and 0x12 in the byte after it.
    /// </summary>
    private void WriteBytesLE(byte[] bytes, ushort v, int offsetSend) {
        byte h = (byte)(((0xff00 & v) >> 8) & 0xff);
        byte l = (byte)((0xff & v) & 0xff);
        bytes[offsetSend + 1] = h;
        bytes[offsetSend + 0] = l;
    }
    private void WriteBytesLE(byte[] bytes, uint v, int offsetSend) {
        // 小端
        byte b1 = (byte)(((0xff000000 & v) >> 24) & 0xff);
        byte b2 = (byte)(((0xff0000 & v) >> 16) & 0xff);
        byte b3 = (byte)(((0xff00 & v) >> 8) & 0xff);
        byte b4 = (byte)((0xff & v) & 0xff);
        bytes[offsetSend + 3] = b1;
        bytes[offsetSend + 2] = b2;
        bytes[offsetSend + 1] = b3;
        bytes[offsetSend + 0] = b4;
    }
    // 写入字节流
    private void WriteBytesLE(byte[] bytes, byte[] v, int offsetSend) {
        Array.Copy( v, 0, bytes, offsetSend, v.Length );
    }
    #endregion

    #region 连接
    /// <summary>
    /// BeginConnect completes this callback on a thread of its own choosing, so it and the connect
    /// callback it triggers may not run on the thread that called EDBeginConnect.
    /// </summary>
    private void ConnectCallback(IAsyncResult ar) {
        Debug.Log( "call ConnectCallback" );
        // A callback for a socket that Reset has since replaced or nulled is dropped here without
        // touching the current state.
        if( (TcpClient)ar.AsyncState != _tcp ) {
            log( "ConnectCallback：不是当前TCP", 1 );
            return;
        }

        try {
            if( _tcp.Connected ) {
                _tcp.EndConnect( ar );
                log( "连接成功" );
                Debug.Log( "连接成功" );
            } else {
                // EndConnect is still called on failure; it rethrows the connect error, and the
                // catch below turns that into a failed result as well.
                _tcp.EndConnect( ar );
                safeConnected( false, "ConnectCallback：连接失败" );
                Debug.Log( "连接失败" );
                return;
            }

            if( _tcp != null && _tcp.Connected ) {
                _workStream = _tcp.GetStream();

                log( "工作流获取成功" );
                // Success is reported only after the first read has been issued, so the owner
                // never sees a connected socket that is not being read.
                if( asyncread( _tcp ) ) {
                    safeConnected( true, null );
                } else {
                    safeConnected( false, "不可读" );
                }
            } else {
                safeConnected( false, "连接发生错误ConnCallBack.......未连接....." );
            }
        } catch( Exception e ) {
            safeConnected( false, "连接发生错误，错误消息:" + e.ToString() );
        }
    }
    /// <summary>
    /// The connect callback always hears the result first; only on failure does Reset follow, which
    /// then clears that callback.
    /// </summary>
    private void safeConnected(bool succuss, string errmsg=null) {
        if( _onConnectRst != null ) 
            _onConnectRst( _connectionId, succuss ); 

        if( !succuss ) {
            if( errmsg == null ) errmsg = "safeConnected unknown msg";
            log( errmsg, 1 );
            Reset();
        }
    }
    #endregion
    #region 启动异步读
    /// <summary>
    /// Starts the read chain, which TCPReadCallBack keeps going by issuing each next BeginRead
    /// itself.
    /// </summary>
    private bool asyncread(TcpClient sock) {
        state.client = sock;
        NetworkStream stream = sock.GetStream();
        if( stream.CanRead ) {
            try {
                stream.BeginRead( state.buffer, 0, StateObject.BufferSize, new AsyncCallback( TCPReadCallBack ), state );
            } catch( Exception e ) {
                log( "Network IO problem " + e.ToString(), 1 );
                return false;
            }
        } else {
            log( "连接发生错误asyncread.......不可读.....", 1 );
            return false;
        }
        return true;
    }
    #endregion
    #region 异步读
    private void TCPReadCallBack(IAsyncResult ar) {
        StateObject state = (StateObject)ar.AsyncState;
        // A closed or missing socket here is treated as an ordinary end, so it is logged without
        // error level.
        if( state.client == null || !state.client.Connected ) {
            safeDisconnected( "TCPReadCallBack err code : 0", false );
            return;
        }
        if( state.client != _tcp ) {
            safeDisconnected( "TCPReadCallBack err code : 1" );
            return;
        }
        if( _tcp.GetStream() != _workStream ) {
            safeDisconnected( "TCPReadCallBack err code : 2" );
            return;
        }
        try {
            int read = _workStream.EndRead( ar );
            if( read > 0 ) {
                // The read is refused when it would overflow _recvBuffer; with 1024-byte reads
                // this only happens once unread data nears five package sizes.
                if( read > _recvBuffer.Length - _recvSize ) {
                    _recvSize = 0;
                    safeDisconnected( "TCPReadCallBack err : BUFFER空间不足！" );
                    return;
                }

                Array.Copy( state.buffer, 0, _recvBuffer, _recvSize, read );
                _recvSize += read;

                // One tick is taken per read, so every frame cut from this read carries the same
                // receive time.
                int recvTick = WMUtils.Tick;

                // Each pass reads the header at the start of the buffer and consumes at most one
                // frame; leftovers are shifted to index 0, so the next frame again begins at the
                // start.
                while( _recvSize >= TcpDefine.TCP_HEADSIZE ) {
                    int index = 0;
                    byte version = ReadUInt8LE( _recvBuffer, index );
                    byte checkCode = ReadUInt8LE( _recvBuffer, index + 1 ); // byte
                    byte compressType = ReadUInt8LE( _recvBuffer, index + 2 ); // 压缩类型
                    byte cryptType = ReadUInt8LE( _recvBuffer, index + 3 ); // 加密类型
                    index += 4;
                    ushort mainCmd = ReadUInt16LE( _recvBuffer, index );
                    ushort subCmd = ReadUInt16LE( _recvBuffer, index + 2 ); // ushort
                    index += 4;
                    uint packageSize = ReadUInt32LE( _recvBuffer, index );
                    // Skips the size field and the four reserved bytes, whose value is not
                    // checked.
                    index += 8;

                    // The size bounds and the version are checked before waiting for the whole
                    // frame, so a corrupt header disconnects at once instead of stalling.
                    if( packageSize > TcpDefine.TCP_PACKAGE_SIZE ) {
                        safeDisconnected( "数据包超长， 接收到包大小：" + packageSize );
                        return;
                    }

                    if( packageSize < TcpDefine.TCP_HEADSIZE ) {
                        safeDisconnected( "数据包非法，比包头还小，接收到包大小：" + packageSize );
                        return;
                    }

                    if( version != TcpDefine.TCP_NET_VER ) {
                        safeDisconnected( "数据包版本错误，接收到包版本：" + version );
                        return;
                    }

                    // An incomplete frame waits for the next read. For example, with 100 bytes
                    // buffered and a packageSize of 300, the loop stops and the next BeginRead
                    // appends to the buffer.
                    if( _recvSize < packageSize ) break;

                    // On a check code mismatch, the whole buffer is discarded, including any later
                    // frames in it, but the connection stays open and reading resumes with the
                    // bytes that arrive next.
                    byte code = computeCheckCode( _recvBuffer, packageSize );
                    if( code != checkCode ) { // 效验码错误
                        _recvSize = 0;
						Debug.LogError("错误的数据包校验码:" + checkCode + "计算结果:" + code);
						break;
                    }

                    uint size = packageSize - TcpDefine.TCP_HEADSIZE;
                    byte[] data = new byte[size];

                    Array.Copy( _recvBuffer, TcpDefine.TCP_HEADSIZE, data, 0, size );

                    data = DecryptoPacket( data, size, (TcpDefine.CRYPTOTYPE)cryptType );

                    // The frame is removed from the buffer before decompression, so a failed
                    // decompression below can move on to the next frame with continue.
                    Array.Copy( _recvBuffer, packageSize, _recvBuffer, 0, _recvSize - packageSize );
                    _recvSize -= (int)packageSize;

                    string outStr = Encoding.UTF8.GetString( data );

                    if( compressType == TcpDefine.COMPRESSTYPE_ZIP ) { // 收到的数据的压缩方式（与发送无关，它与发送方的设定有关）
                        try {
                            outStr = ZlibCompress.DecompressString( outStr );
                        } catch( Exception e ) {
                            Debug.LogError( "error！ 解压失败！错误消息： " + e.ToString() );
                            continue;
                        }
                    }

                    if( mainCmd == TcpDefine.TCP_MAIN_CMD_KN &&
                        subCmd == TcpDefine.TCP_CMD_HEART ) {
                        // 心跳包
                        _serverTime = long.Parse( outStr );
						Debug.Log ("收到心跳包，发送反馈心跳包...");
                        // The reply echoes the heartbeat's own commands with a null message, which
                        // WMJson sends as the text null; a payload that long.Parse cannot read
                        // throws into the catch below and disconnects.
                        EDBeginSend( mainCmd, subCmd, null );
                    } else {
                        // Every other frame goes to the owner with its commands, its decoded text
                        // and the tick of this read.
                        _onRead( _connectionId, new TcpReadData( mainCmd, subCmd, outStr, recvTick ) );
                    }
                }
                
                // The next read is issued only after all whole frames are handled, so one read is
                // outstanding at a time and frames are delivered in order.
                _workStream.BeginRead( state.buffer, 0, StateObject.BufferSize, new AsyncCallback( TCPReadCallBack ), state );
            } else {
                // A read of zero bytes means the peer closed the connection.
                safeDisconnected( "TCPReadCallBack err code : 3" );
            }
        } catch( Exception e ) {
            safeDisconnected( "TCPReadCallBack err code : 4, " + e.Message );
        }
    }

    /// <summary>
    /// Lets the owner advance the heartbeat clock by elapsed milliseconds between heartbeats;
    /// before the first heartbeat it stays zero.
    /// </summary>
    public void RunTime(int increaseTimeMS) {
        if( _serverTime != 0 )
            _serverTime += increaseTimeMS;
    }

    private byte ReadUInt8LE(byte[] bytes, int offset) {
        return bytes[offset];
    }
    /// <summary>
    /// BitConverter uses the host byte order, so these readers match the little-endian writers on
    /// little-endian hosts.
    /// </summary>
    private ushort ReadUInt16LE(byte[] bytes, int offset) {
        return BitConverter.ToUInt16( new byte[] {
            bytes[offset],
            bytes[offset+1]
        }, 0 );
    }
    private uint ReadUInt32LE(byte[] bytes, int offset) {
        return BitConverter.ToUInt32( new byte[] {
            bytes[offset],
            bytes[offset+1],
            bytes[offset+2],
            bytes[offset+3],
        }, 0 );
    }
    #endregion
    /// <summary>
    /// Logs the message, tells the owner, then calls Reset, so the disconnect callback is called
    /// for this failure and then cleared.
    /// </summary>
    private void safeDisconnected(string msg, bool debugError=true) {
        if( debugError )
            Debug.LogError( msg );
        else
            Debug.Log( msg );

        if( _onDisconnected != null )
            _onDisconnected( _connectionId, msg );

        Reset();
    }

    /// <summary>
    /// Example: for a frame 00 00 01 02 the code is 171 ^ 1 ^ 2 = 168. Bytes 0 and 1, the version
    /// and the check code itself, are left out, so the code can be written into byte 1 afterwards.
    /// </summary>
    private byte computeCheckCode(byte[] buffer, uint length) {
        byte checkCode = 171;
        for( int i = 2; i < length; i++ ) {
            checkCode ^= buffer[i];
        }
        return checkCode;
    }

    // 解密
    private byte[] DecryptoPacket(byte[] buffer, uint length, TcpDefine.CRYPTOTYPE cryptoType) {
        // Both directions use the same fixed key byte, and a cipher type other than the two custom
        // ones passes the bytes through unchanged.
        byte symKey = 43;

        // 目前仅支持自定义加密算法通行
        if( TcpDefine.CRYPTOTYPE.CUSTOM_SYM_1 == cryptoType ) {
            return Encrypt.customSym1( buffer, length, symKey );
        } else if( TcpDefine.CRYPTOTYPE.CUSTOM_SYM_2 == cryptoType ) {
            return Encrypt.customSym2( buffer, length, symKey );
        } else {
            return buffer;
        }
    }
    // 加密
    private byte[] EncryptoPacket(byte[] buffer, uint length, TcpDefine.CRYPTOTYPE cryptoType) {
        byte symKey = 43;

        // 目前仅支持自定义加密算法通行
        if( TcpDefine.CRYPTOTYPE.CUSTOM_SYM_1 == cryptoType ) {
            return Encrypt.customSym1( buffer, length, symKey );
        } else if( TcpDefine.CRYPTOTYPE.CUSTOM_SYM_2 == cryptoType ) {
            return Encrypt.customSym2( buffer, length, symKey );
        } else {
            return buffer;
        }
    }
}
