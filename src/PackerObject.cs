/*
 * Data packs the whole object with MessagePack; assigning Data unpacks the bytes as T and passes
 * the result to Update, which is empty here.
 */
using MsgPack;

public class PackerObject<T>
{
    static ObjectPacker packer = new ObjectPacker();

    public byte[] Data
    {
        get
        {
            return packer.Pack(this);
        }

        set
        {
            Update(packer.Unpack<T>(value));
        }
    }

    public virtual void Update(T data) { }
}
