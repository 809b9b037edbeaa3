using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

using draraLix.IO;

using Messages = draraLix.Resources.Messages;

namespace draraLix.Runtime.InteropServices
{
    public class UTF8Marshaler : ICustomMarshaler
    {

        static UTF8Marshaler _instance;

        /// <summary>
        /// Преобразует управляемый тип данных в неуправляемый.
        /// </summary>
        /// <param name="managedObj">Управляемый объект для преобразования.</param>
        /// <returns>Указатель на представление managedObj в неуправляемом коде.</returns>
        public IntPtr MarshalManagedToNative(Object managedObj)
        {
            if (managedObj == null)
            {
                // we don't have data to create a copy.
                return IntPtr.Zero;
            }

            // allocate buffer to hold unmanaged copy of characters.
            // Just UCS16 -> UTF8, without terminating \0

            String managedString = managedObj as String;
            StringBuilder stringBuilder = managedObj as StringBuilder;
            Int32 initialStringBuilderByteCapacity = 0;
            
            if (stringBuilder != null)
			{
                // Capacity counts characters, but here it serves as a minimum byte count. This
                // leaves native code room to write into an empty or short builder.
                initialStringBuilderByteCapacity = stringBuilder.Capacity;
                if (stringBuilder.Length > 0)
                    managedString = stringBuilder.ToString();
            }
			else if (managedString == null)
			{
                // Only String and StringBuilder are accepted.
                throw new MarshalDirectiveException(Messages.UTF8Marshaler_WrongType);
			}

            // How many bytes do we have in the managed string?
            Int32 byteLength = 0;
            if (managedString != null)
                byteLength = System.Text.Encoding.UTF8.GetByteCount(managedString);

            // The buffer holds whichever is larger, the encoded text or the builder's capacity.
            if (byteLength < initialStringBuilderByteCapacity)
                byteLength = initialStringBuilderByteCapacity;

            // add space for terminating '\0'
            byteLength += 1;

            // preserve some space for internal purposes - helps gc
            byteLength += 2 * IntPtr.Size;

            // New byte arrays are zero-filled, so slot 0 stays zero for plain strings and the
            // terminator needs no explicit write.
            Byte[] purposefulBytes = new Byte[byteLength];

            // The terminating '\0' is already there - bytes are inited to zero
            if (managedString != null)
                Encoding.UTF8.GetBytes(managedString, 0, managedString.Length, purposefulBytes, 2 * IntPtr.Size);

            // now, allocate the purposeful cell for helping gc
            ByteArrayAccessor accessor = new ByteArrayAccessor(purposefulBytes);

            if (stringBuilder != null)
            {
                // A normal handle keeps the builder reachable until MarshalNativeToManaged or
                // CleanUpNativeData frees it.
                GCHandle handle = GCHandle.Alloc(stringBuilder);
                IntPtr castedNativePtr = GCHandle.ToIntPtr(handle);

                accessor.Write(0, castedNativePtr);
            }

            // The array must be pinned, because native code holds a raw pointer into it.
            GCHandle pinnedData = GCHandle.Alloc(purposefulBytes, GCHandleType.Pinned);
            IntPtr castedData = GCHandle.ToIntPtr(pinnedData);

            accessor.Write(IntPtr.Size, castedData);

            IntPtr realBegin = pinnedData.AddrOfPinnedObject();
            // Native code receives the address just past the two header slots, so it sees only the
            // UTF-8 text. For "abc" on 64-bit the array is 3 + 1 + 16 = 20 bytes and the text
            // starts at offset 16.
            return IntPtr.Add(realBegin, 2 * IntPtr.Size);
        }



        /// <summary>
        /// Преобразует неуправляемый указатель в управляемый тип данных.
        /// обратите внимание, что этот метод будет вызываться и для StringBuilder тоже!
        /// </summary>
        /// <param name="pNativeData">Указатель на неуправляемый объект для преобразования.</param>
        /// <returns>Объект, представляющий собой управляемое представление неуправляемого объекта pNativeData.</returns>
        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            // This steps back over the two header slots that MarshalManagedToNative wrote. It
            // relies on pNativeData having come from that method.
            IntPtr realBegin = IntPtr.Add(pNativeData, -2 * IntPtr.Size);
            IntPtr nativePtr = Marshal.ReadIntPtr(realBegin, 0);
            IntPtr dataPtr = Marshal.ReadIntPtr(realBegin, IntPtr.Size);

            GCHandle dataHandle = GCHandle.FromIntPtr(dataPtr);
            byte[] purposefulBytes = (byte[])dataHandle.Target;

            // The pinned handle stays allocated here; CleanUpNativeData releases the buffer.

            int strLength = 2 * IntPtr.Size;
            // The scan stops at the first zero byte after the header. If native code wrote no
            // terminator, it runs up to the end of the array.
            while (purposefulBytes[strLength] != 0 && strLength < purposefulBytes.Length)
                ++strLength;

            strLength -= 2 * IntPtr.Size;

            String retVal = Encoding.UTF8.GetString(purposefulBytes, 2 * IntPtr.Size, strLength);

            // Slot 0 is non-zero only when the managed argument was a StringBuilder. The decoded
            // text is then copied back into that builder.
            if (nativePtr != IntPtr.Zero)
            {
                GCHandle handle = GCHandle.FromIntPtr(nativePtr);
                if (handle.IsAllocated)
                {
                    StringBuilder sb = (StringBuilder)handle.Target;

                    handle.Free();
                    Marshal.WriteIntPtr(realBegin, 0, IntPtr.Zero);

                    sb.Clear();
                    sb.Append(retVal);
                }
            }

            return retVal;
        }


        /// <summary>
        /// Releases the handles written by MarshalManagedToNative
        /// </summary>
        public void CleanUpNativeData(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
                return;

            IntPtr realBegin = IntPtr.Add(pNativeData, -2 * IntPtr.Size);
            IntPtr nativePtr = Marshal.ReadIntPtr(realBegin, 0);
            IntPtr dataPtr = Marshal.ReadIntPtr(realBegin, IntPtr.Size);

            if (nativePtr != IntPtr.Zero)
                GCHandle.FromIntPtr(nativePtr).Free();

            GCHandle.FromIntPtr(dataPtr).Free();
        }


        /// <summary>
        /// Nothing to clean up for managed data
        /// </summary>
        public void CleanUpManagedData(Object managedObj)
        {
            // nothing to do here
        }


        public int GetNativeDataSize()  // Not used
        {
            return (-1);
        }

        // The runtime calls this static method to create our custom marshaler.
        // We cache our singleton instance in a static member variable, for more
        // efficient interop when this object is passed back to us later.
        public static ICustomMarshaler GetInstance(String cookie)
        {
            // CompareExchange makes concurrent first calls agree on one instance. A losing
            // thread's new object is discarded.
            if (_instance == null)
                Interlocked.CompareExchange(ref _instance, new UTF8Marshaler(), null);

            return _instance;
        }

    }
}
