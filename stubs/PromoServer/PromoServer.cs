// Stands in for the promo server the game downloads its promo XML and pictures from, whose address
// cannot be had: an HTTP proxy on 127.0.0.1 that answers every GET by its path, whatever the host
// asked for: a path ending in .xml gets the promo XML, one ending in .png a blank 100 x 100 picture,
// any other path 404. The game is pointed at it with HTTP_PROXY=http://127.0.0.1:PORT.
// Run: dotnet run --project stubs/PromoServer [-- PORT]   (default port 8787; Enter or Ctrl+C ends it)
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class PromoServer : IDisposable
{
  public const int C_DEFAULT_PORT = 8787;

  /// <summary>
  /// Two made-up games, each with an Android store source (market 0) and another the game skips.
  /// </summary>
  public const string C_DEFAULT_XML =
    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
    "<Promo>\n" +
    "  <Game id=\"4\" name=\"Game D\">\n" +
    "    <Source os=\"Android\" market=\"0\" picture=\"gameD.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-d\" money=\"3000\" />\n" +
    "    <Source os=\"iOS\" market=\"0\" picture=\"gameD.png\" width=\"100\" height=\"100\" link=\"https://example.com/apps/game-d\" money=\"3000\" />\n" +
    "  </Game>\n" +
    "  <Game id=\"5\" name=\"Game E\">\n" +
    "    <Source os=\"Android\" market=\"1\" picture=\"gameE-other.png\" width=\"100\" height=\"100\" link=\"https://example.com/other-store/game-e\" money=\"4000\" />\n" +
    "    <Source os=\"Android\" market=\"0\" picture=\"gameE.png\" width=\"100\" height=\"100\" link=\"https://example.com/store/game-e\" money=\"4000\" />\n" +
    "  </Game>\n" +
    "</Promo>\n";

  readonly TcpListener m_listener;
  readonly TextWriter m_log;
  readonly List<string> m_requests = new List<string>();

  /// <summary>
  /// Starts serving on 127.0.0.1 at that port (0: any free port); every request is written to log
  /// when one is given.
  /// </summary>
  public PromoServer(int port = 0, TextWriter log = null)
  {
    m_log = log;
    m_listener = new TcpListener(IPAddress.Loopback, port);
    m_listener.Start();
    Task.Run(AcceptLoop);
  }

  /// <summary>The XML served.</summary>
  public string Xml { get; set; } = C_DEFAULT_XML;

  public int Port
  {
    get { return ((IPEndPoint)m_listener.LocalEndpoint).Port; }
  }

  /// <summary>The paths asked for so far, in order.</summary>
  public string[] Requests
  {
    get
    {
      lock (m_requests)
      {
        return m_requests.ToArray();
      }
    }
  }

  public void Dispose()
  {
    m_listener.Stop();
  }

  static int Main(string[] args)
  {
    int port = args.Length > 0 ? int.Parse(args[0]) : C_DEFAULT_PORT;
    using (PromoServer server = new PromoServer(port, Console.Out))
    {
      Console.WriteLine("Promo server on 127.0.0.1:" + server.Port + "; point the game at it with HTTP_PROXY=http://127.0.0.1:" + server.Port);
      if (Console.IsInputRedirected)
      {
        Task.Delay(-1).Wait();
      }
      Console.ReadLine();
    }
    return 0;
  }

  async Task AcceptLoop()
  {
    while (true)
    {
      TcpClient client;
      try
      {
        client = await m_listener.AcceptTcpClientAsync();
      }
      catch (Exception)
      {
        return;
      }
      _ = Task.Run(() => Serve(client));
    }
  }

  void Serve(TcpClient client)
  {
    using (client)
    {
      try
      {
        NetworkStream stream = client.GetStream();
        string[] requestLine = ReadHead(stream).Split('\n')[0].Trim().Split(' ');
        string target = requestLine.Length > 1 ? requestLine[1] : "/";
        Uri uri;
        string path = Uri.TryCreate(target, UriKind.Absolute, out uri) ? uri.AbsolutePath : target;

        int status = 200;
        string type = "text/xml";
        byte[] body;
        if (path.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
        {
          body = Encoding.UTF8.GetBytes(Xml);
        }
        else if (path.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
        {
          type = "image/png";
          body = Png(100, 100);
        }
        else
        {
          status = 404;
          type = "text/plain";
          body = Encoding.UTF8.GetBytes("not found");
        }
        lock (m_requests)
        {
          m_requests.Add(path);
        }
        if (m_log != null)
        {
          m_log.WriteLine("PromoServer: GET " + path + " " + status);
        }

        string head = "HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\n" +
          "Content-Type: " + type + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        stream.Write(body, 0, body.Length);
      }
      catch (IOException)
      {
      }
    }
  }

  /// <summary>
  /// The request line and headers, up to the empty line.
  /// </summary>
  static string ReadHead(Stream stream)
  {
    StringBuilder head = new StringBuilder();
    int b;
    while (head.Length < 16384 && (b = stream.ReadByte()) != -1)
    {
      head.Append((char)b);
      if (head.Length >= 4 && head.ToString(head.Length - 4, 4) == "\r\n\r\n")
      {
        break;
      }
    }
    return head.ToString();
  }

  /// <summary>
  /// A blank (black, greyscale) PNG of that size.
  /// </summary>
  public static byte[] Png(int width, int height)
  {
    MemoryStream png = new MemoryStream();
    png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

    byte[] header = new byte[13];
    BigEndian(header, 0, width);
    BigEndian(header, 4, height);
    header[8] = 8; // bit depth; colour type 0 (greyscale), compression, filter, interlace 0
    Chunk(png, "IHDR", header);

    MemoryStream pixels = new MemoryStream();
    using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
    {
      // each row: filter type 0, then one byte a pixel
      byte[] row = new byte[width + 1];
      for (int y = 0; y < height; y++)
      {
        zlib.Write(row, 0, row.Length);
      }
    }
    Chunk(png, "IDAT", pixels.ToArray());
    Chunk(png, "IEND", new byte[0]);
    return png.ToArray();
  }

  static void Chunk(Stream png, string type, byte[] data)
  {
    byte[] length = new byte[4];
    BigEndian(length, 0, data.Length);
    png.Write(length, 0, 4);
    byte[] typeAndData = new byte[4 + data.Length];
    Encoding.ASCII.GetBytes(type, 0, 4, typeAndData, 0);
    Array.Copy(data, 0, typeAndData, 4, data.Length);
    png.Write(typeAndData, 0, typeAndData.Length);
    byte[] crc = new byte[4];
    BigEndian(crc, 0, (int)Crc32(typeAndData));
    png.Write(crc, 0, 4);
  }

  static void BigEndian(byte[] buffer, int offset, int value)
  {
    buffer[offset] = (byte)(value >> 24);
    buffer[offset + 1] = (byte)(value >> 16);
    buffer[offset + 2] = (byte)(value >> 8);
    buffer[offset + 3] = (byte)value;
  }

  static uint Crc32(byte[] data)
  {
    uint crc = 0xFFFFFFFF;
    foreach (byte b in data)
    {
      crc ^= b;
      for (int k = 0; k < 8; k++)
      {
        crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
      }
    }
    return ~crc;
  }
}
