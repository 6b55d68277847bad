/*
 * Checks rules the viewer keeps in hotspot geometry, texture offsets, culture-independent number
 * parsing and the control socket's blob download. Hit casts a ray from the origin in a pan and
 * tilt direction and reports the collider seen there. Receiver builds a connected loopback socket
 * pair so a ControlClient reads exactly the bytes a test writes.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class RuleTests : ViewerTest
{
    private static Collider Hit(float Pan, float Tilt)
    {
        RaycastHit H;
        // Negating tilt about X points the ray up for a positive tilt, and negating pan about Y
        // turns it left for a positive pan. The assertion fails the test when the ray hits
        // nothing.
        Assert.True(Physics.Raycast(new Ray(Vector3.zero, Quaternion.Euler(-Tilt, -Pan, 0) * Vector3.forward), out H));
        return H.collider;
    }

    [Fact]
    public void ConcaveOutlineIsFilledWithoutItsNotch()
    {
        StartShown();
        GameObject Panel = Asset("Fire Panel");
        // Twelve indices make four triangles. Rays at (85, 5) and (95, -5) land on the panel,
        // while (94, 4) passes through the notch and reaches the sphere behind it.
        Assert.Equal(12, Panel.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
        Assert.Equal(Panel, Hit(85, 5).gameObject);
        Assert.Equal(Panel, Hit(95, -5).gameObject);
        Assert.Equal("Sphere", Hit(94, 4).gameObject.name);
    }

    [Fact]
    public void TextureNotExactlyTwoToOneGetsAFiniteOffset()
    {
        StartShown();
        // A 4000 by 2048 image is not 2:1, and the expected offset is 2048 / 4000 * 2 = 1.024,
        // checked to four decimals.
        using (System.IO.FileStream F = System.IO.File.Create(System.IO.Path.Combine(AppContext.BaseDirectory, "site", "wide.png")))
            new StbImageWriteSharp.ImageWriter().WritePng(new byte[4000 * 2048], 4000, 2048, StbImageWriteSharp.ColorComponents.Grey, F);
        Viewer.Scenes[1].TextureName = "/wide.png";
        Http("scene?id=102");
        Until(() => Shown(102));

        Material M = Viewer.SceneSphere.GetComponent<MeshRenderer>().material;
        Assert.Equal(4000, M.GetTexture("_MainTex").width);
        Assert.Equal(2048f / 4000 * 2, M.GetTextureOffset("_MainTex").y, 4);
    }

    [Fact]
    public void DecimalsInTheHotspotFileReadTheSameUnderACommaLocale()
    {
        CultureInfo Culture = CultureInfo.CurrentCulture;
        // German formatting uses a comma as the decimal separator, so the hotspot file's 15.5 must
        // still read as 15.5. The finally block restores the culture for later tests.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            StartShown();
            Http("scene?id=103");
            Until(() => Shown(103));
            Assert.Equal(15.5f, Viewer.currentScene.NorthOffset);
        }
        finally
        {
            CultureInfo.CurrentCulture = Culture;
        }
    }

    private static ControlClient Receiver(out TcpClient Sender)
    {
        // Port 0 lets the system choose a free port. The listener stops after accepting the single
        // connection, and the accepted socket is kept.
        TcpListener L = new TcpListener(IPAddress.Loopback, 0);
        L.Start();
        Sender = new TcpClient("127.0.0.1", ((IPEndPoint)L.LocalEndpoint).Port);
        ControlClient C = new ControlClient();
        C.Socket = L.AcceptTcpClient();
        L.Stop();
        return C;
    }

    [Fact]
    public void DownloadBlobReadsTheSizedBlobInTheBackground()
    {
        TcpClient Sender;
        ControlClient C = Receiver(out Sender);
        byte[] Blob = new byte[3000];
        new Random(1).NextBytes(Blob);
        // The blob is preceded by its length as four bytes from BitConverter. A fixed seed keeps
        // the content the same on every run.
        Sender.GetStream().Write(BitConverter.GetBytes(Blob.Length));
        Sender.GetStream().Write(Blob);

        ControlClient.BlobDownload BD = C.DownloadBlob();
        BD.DLThread.Join(5000);
        Assert.Equal(ControlClient.BlobDownload.BDState.downloaded, BD.State);
        Assert.Equal(Blob, BD.BlobContent);
    }

    [Fact]
    public void DownloadBlobRefusesBadSizesAndFailsOnAShortStream()
    {
        TcpClient Sender;
        ControlClient C = Receiver(out Sender);
        // Sizes of -1 and 60000000 are refused with null. The next prefix is still read correctly,
        // so a refused size uses up only its four bytes.
        Sender.GetStream().Write(BitConverter.GetBytes(-1));
        Assert.Null(C.DownloadBlob());
        Sender.GetStream().Write(BitConverter.GetBytes(60000000));
        Assert.Null(C.DownloadBlob());

        Sender.GetStream().Write(BitConverter.GetBytes(100));
        Sender.GetStream().Write(new byte[10]);
        // Closing after 10 of the announced 100 bytes ends the stream early, so the download must
        // end failed with 10 bytes counted.
        Sender.Close();
        ControlClient.BlobDownload BD = C.DownloadBlob();
        BD.DLThread.Join(5000);
        Assert.Equal(ControlClient.BlobDownload.BDState.failed, BD.State);
        Assert.Equal(10, BD.TotalRead);
    }
}
